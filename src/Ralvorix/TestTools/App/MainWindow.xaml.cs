/*
 * Code-behind for the main window: it lists every ScanMethod, shows the chosen method's stored
 * parameters for editing, runs the scan through one ScanManager and shows the JSON result.
 * Parameters are saved when the window closes. The manager loads parameters during construction,
 * so the selection handler can read them as soon as the first item is selected.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Ralvorix.TestTools.App.Scanning;

namespace Ralvorix.TestTools.App
{
    public partial class MainWindow
    {
        /// <summary>
        /// As a field initializer this runs before the constructor body, so parameters are loaded
        /// before PopulateListBox triggers the first selection.
        /// </summary>
        private readonly ScanManager _manager = new ScanManager();
         
        #region constructor
        public MainWindow()
        {
            InitializeComponent();
            
            PopulateListBox();
        }
        #endregion constructor

        #region methods
        private void PopulateListBox()
        {
            var items = new List<ListboxItemVm>();

            // The image path comes from the enum name, e.g. VCenter gives Images\VCenter.png.
            foreach (var v in Enum.GetValues(typeof(ScanMethod)))
            {
                items.Add(new ListboxItemVm { Value = (ScanMethod)v, Image = "Images\\" + v + ".png" });
            }

            ListBoxScanMethods.ItemsSource = items;
            // The handler is attached before SelectedIndex is set, so selecting index 0 fires it
            // and fills the parameter list at startup.
            ListBoxScanMethods.SelectionChanged += ListBoxScanMethods_SelectionChanged;
            ListBoxScanMethods.SelectedIndex = 0;
        }

        private void ListBoxScanMethods_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListBoxScanMethods.SelectedItem == null)
            {
                ListViewParameters.DataContext = null;
                Button.IsEnabled = false;
                return;
            }

            var key = ((ListboxItemVm)ListBoxScanMethods.SelectedItem).Value;
            // A method with no parameter list leaves the previous list and button state unchanged.
            if (!_manager.Parameters.ContainsKey(key))
            {
                return;
            }

            ListViewParameters.ItemsSource = _manager.Parameters[key];
            Button.IsEnabled = true;
        }

        private void Execute(object sender, RoutedEventArgs e)
        {
            // The old result is cleared first, so a missing-parameter warning or an error leaves
            // the response empty.
            ResponseControl.JsonData = null;

            if (ListBoxScanMethods.SelectedItem == null)
            {
                return;
            }

            Cursor = Cursors.Wait;

            var key = ((ListboxItemVm)ListBoxScanMethods.SelectedItem).Value;
            try
            {
                var sw = Stopwatch.StartNew();
                var data = _manager.Scan(key);
                ResponseControl.JsonData = data;

                sw.Stop();

                Cursor = Cursors.Arrow;

                // Scan returns an empty string after showing its own missing-parameter warning, so
                // no success message follows then. Time is shown in seconds, e.g. 1534 ms reads
                // "1.53s".
                if (string.IsNullOrWhiteSpace(data))
                {
                    return;
                }

                MessageBox.Show($"Successfully scanned {key} in {sw.ElapsedMilliseconds / 1000.0:F2}s", "Scan successful", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Arrow;
                MessageBox.Show(ex.Message, "Error occurred", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Writes the current values, including edits made in the list, to the parameters file.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            _manager.SaveParameters();
        }
        #endregion methods
    }
}
