using System;
using GARTATRO.Controllers;
using Microsoft.Win32;

namespace GARTATRO
{
    /// <summary>
    /// Marks which parts of the console were used, as values of the installer's uninstall key
    /// (where the install id is also read). A mark that cannot be written is only logged: it
    /// never stops the page.
    /// </summary>
    public static class Tracker
    {
        private const string InstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Ralvorix_is1";

        public static void SetValue(string name, string value)
        {
            try
            {
                RegistryController.Write32BitStringToRegistry(RegistryHive.LocalMachine, InstallKey, name, value);
            }
            catch (Exception ex)
            {
                ErrorLogging.Debug("Tracker " + name + ": " + ex.Message);
            }
        }
    }
}
