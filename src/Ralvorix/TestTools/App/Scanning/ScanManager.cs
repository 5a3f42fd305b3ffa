/*
 * Holds the connection parameters for each scan method and keeps them as JSON in the user's
 * application data folder. It runs a scan by calling the matching service client and serializing
 * the result to JSON. The constructor sets process-wide HTTPS settings and then loads the
 * parameters. MainWindow binds editors to the ParameterItem lists and calls Scan and
 * SaveParameters. Saved values are read back only by method and position, so the list layout built
 * in Initialize decides what each stored value means.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using Newtonsoft.Json;

namespace Ralvorix.TestTools.App.Scanning
{
    public class ScanManager
    {
        #region fields
        /// <summary>
        /// Resolved against the current directory, this seed file is copied to the per-user
        /// location on first run.
        /// </summary>
        private const string ParametersFileName = "TestToolParameters.json";
        /// <summary>
        /// Per-user path under the roaming application data folder, used by both loading and
        /// saving.
        /// </summary>
        private static readonly string ParametersFilePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ralvorix", ParametersFileName);
        #endregion fields

        #region constructor
        public ScanManager()
        {
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            Initialize();
        }
        #endregion constructor

        #region properties
        /// <summary>
        /// Keyed by scan method. The order of each list is fixed in Initialize, and the scan
        /// helpers read values by index. Only Initialize assigns it.
        /// </summary>
        public Dictionary<ScanMethod, List<ParameterItem>> Parameters { get; private set; }
        #endregion properties

        #region methods
        /// <summary>
        /// Any failure while copying or reading the file is shown in a message box and leaves the
        /// old values null, so every parameter starts empty instead of construction failing.
        /// </summary>
        private void Initialize()
        {
            Dictionary<ScanMethod, List<ParameterItem>> oldParameters = null;
            try
            {
                // On first run this creates the folder and copies the seed. If the seed is absent,
                // File.Copy throws and the catch below reports it.
                if (!File.Exists(ParametersFilePath))
                {
                    Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ralvorix"));
                    File.Copy(ParametersFileName, ParametersFilePath);
                }

                // The file supplies only values; names, types and flags always come from the lists
                // below, so a stale file cannot change labels or required flags.
                oldParameters = JsonConvert.DeserializeObject<Dictionary<ScanMethod, List<ParameterItem>>>(File.ReadAllText(ParametersFilePath));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // Saved values are matched to items by method and position. Swapping two entries here,
            // such as Host and User, would load the saved host into User.
            Parameters = new Dictionary<ScanMethod, List<ParameterItem>>
            {
                {
                    ScanMethod.VCenter, new List<ParameterItem>
                    {
                        new ParameterItem("IP address", "string", OldValue(oldParameters, ScanMethod.VCenter, 0)),
                        new ParameterItem("User", "string", OldValue(oldParameters, ScanMethod.VCenter, 1)),
                        new ParameterItem("Password", "string", OldValue(oldParameters, ScanMethod.VCenter, 2), true, true)
                    }
                },
                {
                    ScanMethod.Citrix, new List<ParameterItem>
                    {
                        new ParameterItem("Host", "string", OldValue(oldParameters, ScanMethod.Citrix, 0)),
                        new ParameterItem("User", "string", OldValue(oldParameters, ScanMethod.Citrix, 1)),
                        new ParameterItem("Password", "string", OldValue(oldParameters, ScanMethod.Citrix, 2), true, true)
                    }
                },
                {
                    ScanMethod.Office365, new List<ParameterItem>
                    {
                        new ParameterItem("Host", "string", OldValue(oldParameters, ScanMethod.Office365, 0)),
                        new ParameterItem("User", "string", OldValue(oldParameters, ScanMethod.Office365, 1)),
                        new ParameterItem("Password", "string", OldValue(oldParameters, ScanMethod.Office365, 2), true, true)
                    }
                },
                {
                    ScanMethod.Azure, new List<ParameterItem>
                    {
                        new ParameterItem("Tenant Id", "string", OldValue(oldParameters, ScanMethod.Azure, 0)),
                        new ParameterItem("App Id", "string", OldValue(oldParameters, ScanMethod.Azure, 1)),
                        new ParameterItem("Secret", "string", OldValue(oldParameters, ScanMethod.Azure, 2), true, true),
                        new ParameterItem("Subscription Id", "string", OldValue(oldParameters, ScanMethod.Azure, 3), false)
                    }
                },
                {
                    ScanMethod.Aws, new List<ParameterItem>
                    {
                        new ParameterItem("Access Key", "string", OldValue(oldParameters, ScanMethod.Aws, 0)),
                        new ParameterItem("Secret Key", "string", OldValue(oldParameters, ScanMethod.Aws, 1), true, true),
                        new ParameterItem("Region", "string", OldValue(oldParameters, ScanMethod.Aws, 2))
                    }
                },
                {
                    ScanMethod.Intune, new List<ParameterItem>
                    {
                        new ParameterItem("App Id", "string", OldValue(oldParameters, ScanMethod.Intune, 0)),
                        new ParameterItem("User (email)", "string", OldValue(oldParameters, ScanMethod.Intune, 1)),
                        new ParameterItem("Password", "string", OldValue(oldParameters, ScanMethod.Intune, 2), true, true)
                    }
                },
                {
                    ScanMethod.Exchange, new List<ParameterItem>
                    {
                        new ParameterItem("Host", "string", OldValue(oldParameters, ScanMethod.Exchange, 0)),
                        new ParameterItem("User", "string", OldValue(oldParameters, ScanMethod.Exchange, 1)),
                        new ParameterItem("Password", "string", OldValue(oldParameters, ScanMethod.Exchange, 2), true, true)
                    }
                },
            };
        }

        /// <summary>
        /// Returns null when there is no saved data, no entry for the method, too few items, or a
        /// null item. For example, index 3 for Azure read from a file holding three items gives an
        /// empty Subscription Id.
        /// </summary>
        private static string OldValue(Dictionary<ScanMethod, List<ParameterItem>> oldParameters, ScanMethod method, int index)
        {
            if (oldParameters == null || !oldParameters.TryGetValue(method, out var items) || items == null || index >= items.Count)
                return null;
            return items[index]?.Value;
        }

        public string Scan(ScanMethod key)
        {
            // The indexer throws KeyNotFoundException for a method that Initialize did not add.
            var parameters = Parameters[key];

            // Lists each required item whose value is null, empty or whitespace, one bullet per
            // line; optional items such as Azure's Subscription Id may stay blank.
            var missingArgs = parameters.Where(x => x.IsRequired && string.IsNullOrWhiteSpace(x.Value)).Select(x => "    • " + x.Name).ToArray();
            if (missingArgs.Length != 0)
            {
                MessageBox.Show("Required parameter(s) missing:\n" + string.Join("\n", missingArgs), "Required info missing", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // An empty string tells the caller no scan ran, and MainWindow then skips its
                // success message.
                return string.Empty;
            }

            switch (key)
            {
                case ScanMethod.VCenter:
                    // Results are serialized as compact JSON. Each helper maps list positions onto
                    // its client's argument order.
                    return JsonConvert.SerializeObject(ScanVCenter(parameters), Formatting.None);

                case ScanMethod.Citrix:
                    return JsonConvert.SerializeObject(ScanCitrix(parameters), Formatting.None);

                case ScanMethod.Office365:
                    return JsonConvert.SerializeObject(ScanO356(parameters), Formatting.None);

                case ScanMethod.Azure:
                    return JsonConvert.SerializeObject(ScanAzure(parameters), Formatting.None);

                case ScanMethod.Aws:
                    return JsonConvert.SerializeObject(ScanAws(parameters), Formatting.None);
                case ScanMethod.Intune:
                    return JsonConvert.SerializeObject(ScanIntune(parameters), Formatting.None);
                case ScanMethod.Exchange:
                    return JsonConvert.SerializeObject(ScanExchange(parameters), Formatting.None);
                default:
                    return string.Empty;
            }
        }

        private Service.Domain.vCenter.VCenter ScanVCenter(List<ParameterItem> parameters)
        {
            var agent = new Service.SA.vCenter.VCenterClient();
            // List order is 0 IP address, 1 User, 2 Password, but the client takes the user, then
            // the password, then the address.
            return agent.ScanVCenter(parameters[1].Value, parameters[2].Value, parameters[0].Value);
        }

        private Service.Domain.Citrix.CitrixPool ScanCitrix(List<ParameterItem> parameters)
        {
            var agent = new Service.SA.Citrix.CitrixClient();
            // The out value is discarded; only the pool is returned.
            return agent.ScanCitrix(parameters[0].Value, parameters[1].Value, parameters[2].Value, out var _);
        }

        private Service.Domain.Office365.Office365Organization ScanO356(List<ParameterItem> parameters)
        {
            // The host goes to the constructor, and PerformPrerequisites runs before the scan. The
            // credential list holds one entry, so FirstOrDefault returns its result or null.
            var agent = new Service.SA.Office356Client(parameters[0].Value);

            agent.PerformPrerequisites();

            return agent.ScanOffice365(new List<Service.Domain.SystemCredential>
            {
                new Service.Domain.SystemCredential("dummy", parameters[1].Value, parameters[2].Value)
            }).FirstOrDefault();
        }

        private IList<Service.Domain.AzureScanning.ResourceGroup> ScanAzure(List<ParameterItem> parameters)
        {
            var agent = new Service.SA.AzureServiceAgent();
            // Passes tenant id, app id and secret in list order.
            return agent.ScanDefaultSubscription(parameters[0].Value, parameters[1].Value, parameters[2].Value);
        }

        private Service.Domain.AWS.EC2.Ec2ScannedData ScanAws(List<ParameterItem> parameters)
        {
            var agent = new Service.SA.AwsServiceAgent();
            // Passes access key, secret key and region with the current UTC time.
            return agent.Scan(parameters[0].Value,parameters[1].Value, parameters[2].Value, DateTime.UtcNow);
        }

        private Service.Domain.Intune.IntuneContainer ScanIntune(List<ParameterItem> parameters)
        {
            var agent = new Service.SA.IntuneAgent();
            // User at position 1 goes first, then App Id at 0, then Password.
            return agent.ScanIntuneContainer(parameters[1].Value, parameters[0].Value, parameters[2].Value);
        }

        private Service.Domain.Exchange.ExchangeServer ScanExchange(List<ParameterItem> parameters)
        {
            // The client gets the local machine name, and the single credential is labeled
            // "Exchange".
            var agent = new Service.SA.ExchangeClient(Environment.MachineName);
            return agent.ScanExchange(parameters[0].Value, new List<Service.Domain.SystemCredential>
            {
                new Service.Domain.SystemCredential("Exchange", parameters[1].Value, parameters[2].Value)
            });
        }

        /// <summary>
        /// Writes the whole lists, with names and flags, as indented JSON, though Initialize reads
        /// back only Value. Failures are shown in a message box instead of stopping the window from
        /// closing.
        /// </summary>
        public void SaveParameters()
        {
            try
            {
                var json = JsonConvert.SerializeObject(Parameters, Formatting.Indented);
                File.WriteAllText(ParametersFilePath, json);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion methods
    }
}
