/*
 * Builds a WindowsScan snapshot of the local machine. The workstation version from NetWkstaGetInfo
 * is mapped to a version enum that sets the Is... flags. A series of WMI queries on the local
 * root\CIMV2 scope then fills the OS, hardware, network, domain-role and uptime fields, and the
 * registry supplies Windows 10 display version and build. The logged-on user and its profile SID
 * are resolved last. Each WMI query has its own try/catch that logs and moves on, so a failed
 * query leaves only its own fields unset while the rest of the scan continues.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Ralvorix.Echo.Client.BL.Enumerators;
using Ralvorix.Echo.Client.BL.Managers;
using Ralvorix.Echo.Client.BL.Scanning;
using Ralvorix.Echo.Client.BL.Scanning.Model;
using Ralvorix.Echo.Client.BL.Scanning.Schemas;
using Ralvorix.Echo.Client.BL.Scanning.WMIInfo;
using Ralvorix.Echo.Client.IBL;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Utilities.IpAddresses;

namespace Ralvorix.Echo.Client.BL
{
    public class ComputerScanReader : IComputerScanReader
    {
        public ComputerScanReader()
        {
        }

        
        /// <summary>
        /// Several steps read fields set by earlier ones. OScode needs Windowsversion,
        /// WindowsOtherTypeDescription and WindowsProducttype. GetLoggedOnUser needs Computername
        /// and IsWin2000. ComputerUnique needs Computerdomain.
        /// </summary>
        public IComputerScan ScanComputer()
        {
            WindowsScan windowsScan = new WindowsScan();
            windowsScan.Computername = Environment.MachineName;

            string majorVersion;
            string minorVersion;

            // If the call fails, both parts stay "Unknown". The version string is then
            // "Unknown.Unknown", whose first three characters "Unk" map to WindowsVersion.Other.
            GetMajorMinorFromServer(windowsScan.Computername, out majorVersion, out minorVersion);

            // Examples: major 6 and minor 1 give "6.1", which is Win7; major 10 and minor 0 give
            // "10.0", which matches on "10." and is Win10.
            WindowsScan.WindowsVersion windowsVersion = GetVistaVersion(majorVersion + "." + minorVersion);

            windowsScan.IsWin2000 = windowsVersion == WindowsScan.WindowsVersion.Win2000;
            // These flags compare enum values, so each one is true for its named version and for
            // any member declared with a higher value.
            windowsScan.IsVistaOrHigher = windowsVersion >= WindowsScan.WindowsVersion.WinVista;
            windowsScan.IsWin7OrHigher = windowsVersion >= WindowsScan.WindowsVersion.Win7;
            windowsScan.IsWin8_1OrHigher = windowsVersion >= WindowsScan.WindowsVersion.Win8_1;
            windowsScan.IsWin10OrHigher = windowsVersion >= WindowsScan.WindowsVersion.Win10;// 100: Windows 10 and Windows Server 2016

            // Set from the operating system's bitness alone, not from whether this process runs as
            // 32-bit.
            windowsScan.IsWOW64 = Environment.Is64BitOperatingSystem;

            // Failure to find a local IPv4 address is ignored and leaves LastknownIP unset.
            try
            {
                windowsScan.LastknownIP = IpTools.GetLocalIPv4Address();
            }
            catch (Exception)
            {
            }

            OperatingSystem operatingSystem = Environment.OSVersion;
            // An empty or whitespace service-pack string gives 0. Otherwise the text
            // MyStrings.Right returns must parse as an integer, or Convert.ToInt32 throws, and
            // this step is outside any try.
            if (string.IsNullOrWhiteSpace(operatingSystem.ServicePack))
                windowsScan.WindowsServicepack = 0;
            else
                windowsScan.WindowsServicepack = Convert.ToInt32(MyStrings.Right(operatingSystem.ServicePack, 1));



            // This one scope on the local machine ("." in the path) is shared by every searcher in
            // ScanComputer. Its one-minute connection timeout is separate from each query's
            // 15-minute timeout.
            ConnectionOptions options = new ConnectionOptions();
            options.Timeout = TimeSpan.FromMinutes(1);
            ManagementScope managementScope = new ManagementScope(string.Format("\\\\{0}\\root\\CIMV2", "."), options);

            string model = string.Empty;



            using (var searcher = new ManagementObjectSearcher("SELECT Version, Caption, CurrentTimeZone, OtherTypeDescription FROM Win32_OperatingSystem"))
            {
                try
                {

                    // ReturnImmediately with Rewindable false gives a forward-only enumeration, so
                    // each searcher's results can be walked only once. The same settings repeat
                    // for every query below.
                    searcher.Options.ReturnImmediately = true;
                    searcher.Options.Rewindable = false;
                    searcher.Options.Timeout = TimeSpan.FromMinutes(15);
                    searcher.Scope = managementScope;

                    foreach (ManagementBaseObject managementObject in searcher.Get())
                        {
                            windowsScan.Windowsversion = managementObject.Properties["Version"].Value.ToString();
                            windowsScan.WindowsDescription = managementObject.Properties["Caption"].Value.ToString();
                            windowsScan.bias = managementObject.Properties["CurrentTimeZone"].Value.ToString();
                            // CurrentTimeZone is the offset from UTC in minutes. Positive values
                            // get an explicit sign, so 60 becomes "+60", while -300 and 0 stay as
                            // they are.
                            if (Convert.ToInt32(windowsScan.bias) > 0)
                                windowsScan.bias = "+" + windowsScan.bias;
                            // This may be null. The later OScode step then adds nothing, because
                            // null passes the != string.Empty test and concatenates as empty text.
                            windowsScan.WindowsOtherTypeDescription = (string)managementObject.Properties["OtherTypeDescription"].Value;
                        }
                }

                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }



            using (var searcher = new ManagementObjectSearcher("SELECT Manufacturer, Model FROM Win32_ComputerSystem"))
            {
                try
                {

                    searcher.Options.ReturnImmediately = true;
                    searcher.Options.Rewindable = false;
                    searcher.Options.Timeout = TimeSpan.FromMinutes(15);
                    searcher.Scope = managementScope;

                    foreach (ManagementBaseObject managementObject in searcher.Get())
                        {
                            // ReservedStringSearch.DefaultValue is removed wherever it occurs
                            // before trimming, so a value made only of it ends up empty.
                            windowsScan.Manufacturer = managementObject.Properties["Manufacturer"].Value.ToString().Replace(ReservedStringSearch.DefaultValue, string.Empty).Trim();
                            windowsScan.Model = MyStrings.Left(managementObject.Properties["Model"].Value.ToString().Replace(ReservedStringSearch.DefaultValue, string.Empty).Trim(), 255);
                        }
                }

                catch (Exception ex)
                {
                    Log.Error(ex);

                }
            }

            using (var searcher = new ManagementObjectSearcher("SELECT Name, Version FROM Win32_ComputerSystemProduct"))
            {
                try
                {

                    searcher.Options.ReturnImmediately = true;
                    searcher.Options.Rewindable = false;
                    searcher.Options.Timeout = TimeSpan.FromMinutes(15);
                    searcher.Scope = managementScope;

                    foreach (ManagementBaseObject managementObject in searcher.Get())
                        {
                            model = managementObject.Properties["Name"].Value.ToString().Trim().Replace(ReservedStringSearch.DefaultValue, string.Empty);
                            // SerialNumber is filled from the product's Version property, not from
                            // a property named as a serial number.
                            windowsScan.SerialNumber = managementObject.Properties["Version"].Value.ToString().Trim();
                        }

                    // For a manufacturer containing "dell" in any case, Model is replaced by
                    // Win32_ComputerSystemProduct.Name. If that query returned no rows, model is
                    // still empty and Model is blanked.
                    if (windowsScan.Manufacturer.ToLowerInvariant().Contains("dell"))
                        windowsScan.Model = model;

                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }


            using (var searcher = new ManagementObjectSearcher("SELECT MacAddress FROM Win32_NetworkAdapterConfiguration"))
            {
                try
                {

                    searcher.Options.ReturnImmediately = true;
                    searcher.Options.Rewindable = false;
                    searcher.Options.Timeout = TimeSpan.FromMinutes(15);
                    searcher.Scope = managementScope;

                    // With several rows the last one wins, so only one adapter's address is kept.
                    // Adapters with a null MacAddress are skipped.
                    foreach (ManagementBaseObject managementObject in searcher.Get())
                        {
                            if (managementObject.Properties["MacAddress"].Value == null)
                                continue;
                            windowsScan.MacAddress = managementObject.Properties["MacAddress"].Value.ToString().Trim();
                        }

                }

                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }




            //Domain Role
            using (var searcher = new ManagementObjectSearcher("SELECT DomainRole FROM Win32_ComputerSystem"))
            {
                try
                {

                    searcher.Options.ReturnImmediately = true;
                    searcher.Options.Rewindable = false;
                    searcher.Options.Timeout = TimeSpan.FromMinutes(15);
                    searcher.Scope = managementScope;


                    foreach (ManagementBaseObject managementObject in searcher.Get())
                        {
                            string role = managementObject.Properties["DomainRole"].Value.ToString();
                            // Each row starts as a domain member that is not a controller.
                            // DomainRole 0 and 2 (standalone workstation and server) clear
                            // PartOfDomain, and 4 and 5 (backup and primary domain controller) set
                            // IsDomainController.
                            windowsScan.PartOfDomain = true;
                            windowsScan.IsDomainController = false;

                            if (role == "0" || role == "2")
                            {
                                windowsScan.PartOfDomain = false;
                            }

                            if (role == "4" || role == "5")
                            {
                                windowsScan.IsDomainController = true;
                            }

                            // Folds the six roles into product type 1 for workstation (0, 1), 3
                            // for server (2, 3) and 2 for domain controller (4, 5). Any other code
                            // leaves WindowsProducttype unchanged.
                            switch (role)
                            {
                                case "0":
                                    windowsScan.WindowsProducttype = 1;
                                    break;

                                case "1":
                                    windowsScan.WindowsProducttype = 1;
                                    break;


                                case "2":
                                    windowsScan.WindowsProducttype = 3;
                                    break;

                                case "3":
                                    windowsScan.WindowsProducttype = 3;
                                    break;

                                case "4":
                                    windowsScan.WindowsProducttype = 2;
                                    break;

                                case "5":
                                    windowsScan.WindowsProducttype = 2;
                                    break;

                            }


                        }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }

            }



            // Example: Version "10.0.19045" with a null other-type description on a member server
            // (role 3, so product type 3) gives "10.0.19045_S". A workstation keeps the bare
            // version.
            windowsScan.OScode = windowsScan.Windowsversion;
            if (windowsScan.WindowsOtherTypeDescription != string.Empty)
                windowsScan.OScode = windowsScan.OScode + windowsScan.WindowsOtherTypeDescription;

            if (windowsScan.WindowsProducttype == 2 || windowsScan.WindowsProducttype == 3)
                windowsScan.OScode = windowsScan.OScode + "_S";


            // Only versions starting with "10" read DisplayVersion and CurrentBuild from the
            // registry. Other versions leave OSVersion and OSBuildnumber as they were.
            if (windowsScan.OScode.StartsWith("10"))
            {
                bool is32On64Os = false;

                windowsScan.OSVersion = SchemaScan.GetRegistryString(RegistryRootKey.HKEY_LOCAL_MACHINE, RegistryPath.MicrosoftNT.HKLM(is32On64Os), "DisplayVersion");
                windowsScan.OSBuildnumber = SchemaScan.GetRegistryValue(RegistryRootKey.HKEY_LOCAL_MACHINE, RegistryPath.MicrosoftNT.HKLM(is32On64Os), "CurrentBuild");

                // A blank build is read again from the second registry path. If that is blank too,
                // the literal "Unknown" is stored.
                if (string.IsNullOrWhiteSpace(windowsScan.OSBuildnumber))
                {
                    windowsScan.OSBuildnumber = SchemaScan.GetRegistryValue(RegistryRootKey.HKEY_LOCAL_MACHINE, RegistryPath.MicrosoftNTCurrently.HKLM(is32On64Os), "CurrentBuild");
                    if (string.IsNullOrWhiteSpace(windowsScan.OSBuildnumber))
                        windowsScan.OSBuildnumber = "Unknown";
                }

                // The display version counts as missing when it reads "unknown" in any case, not
                // when it is empty. After a failed second lookup it becomes null, unlike the
                // build.
                if (windowsScan.OSVersion.ToLowerInvariant().Trim() == "unknown")
                {
                    windowsScan.OSVersion = SchemaScan.GetRegistryString(RegistryRootKey.HKEY_LOCAL_MACHINE, RegistryPath.MicrosoftNTCurrently.HKLM(is32On64Os), "DisplayVersion");
                    if (windowsScan.OSVersion.ToLowerInvariant().Trim() == "unknown")
                        windowsScan.OSVersion = null;
                }
            }




            // Windows Uptime
            using (var searcher = new ManagementObjectSearcher("SELECT LastBootUpTime FROM Win32_OperatingSystem"))
            {
                try
                {

                    searcher.Options.ReturnImmediately = true;
                    searcher.Options.Rewindable = false;
                    searcher.Options.Timeout = TimeSpan.FromMinutes(15);
                    searcher.Scope = managementScope;

                    foreach (ManagementBaseObject managementObject in searcher.Get())
                        {
                            // Stores LastBootUpTime as WMI returns it, a CIM datetime string, not
                            // an elapsed time.
                            windowsScan.Uptime = managementObject.Properties["LastBootUpTime"].Value.ToString();
                        }
                }

                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }


            // Fills Userdomain, Username and possibly LoggedOnUserSID on windowsScan.
            GetLoggedOnUser(windowsScan);


            //CurrentNetBiosDomain
            windowsScan.Computerdomain = Winapi.GetCurrentNetBiosDomainAPI();



            // Example: domain "CORP" and computer "PC01" give "CORP\PC01".
            windowsScan.ComputerUnique = windowsScan.Computerdomain + @"\" + windowsScan.Computername;

            return windowsScan;
        }

        /// <summary>
        /// Reads level-100 workstation info for the named machine. NetWkstaGetInfo returns 0 on
        /// success, and the major and minor version are then copied out of the returned buffer. Any
        /// failure or exception leaves both outputs as "Unknown".
        /// </summary>
        private static void GetMajorMinorFromServer(string serverName, out string majorVersion, out string minorVersion)
        {
            IntPtr result = IntPtr.Zero;
            Winapi.WKSTA_INFO_100 wS = new Winapi.WKSTA_INFO_100();
            majorVersion = "Unknown";
            minorVersion = "Unknown";
            try
            {
                if ((Winapi.NetWkstaGetInfo(serverName, 100, ref result) == 0))
                {
                    wS = (Winapi.WKSTA_INFO_100)Marshal.PtrToStructure(result, typeof(Winapi.WKSTA_INFO_100));
                    majorVersion = wS.ver_major.ToString();
                    minorVersion = wS.ver_minor.ToString();
                }
            }
            catch
            {
            }
            finally
            {
                // The buffer is freed here whenever it was allocated, including when marshaling
                // threw.
                if ((result != IntPtr.Zero))
                {
                    Winapi.NetApiBufferFree(result);
                }
            }
            result = IntPtr.Zero;
        }

        /// <summary>
        /// Matches only the first three characters, so "6.1" and "6.15" both give Win7, and "11.0"
        /// gives Other.
        /// </summary>
        private static WindowsScan.WindowsVersion GetVistaVersion(string inputString)
        {
            WindowsScan.WindowsVersion windowsVersion = WindowsScan.WindowsVersion.Unknown;

            try
            {
                // Input shorter than three characters has no full prefix to match, so it is
                // Unknown instead of Other.
                if (string.IsNullOrWhiteSpace(inputString) || inputString.Length < 3)
                {
                    return WindowsScan.WindowsVersion.Unknown;
                }
                else
                {

                    string major_minor = string.Empty;
                    major_minor = MyStrings.Left(inputString, 3);

                    switch (major_minor)
                    {
                        case "4.0":
                            windowsVersion = WindowsScan.WindowsVersion.WinNT;
                            break;

                        case "5.0":
                            windowsVersion = WindowsScan.WindowsVersion.Win2000;
                            break;

                        case "5.1":
                            windowsVersion = WindowsScan.WindowsVersion.WinXP;
                            break;

                        case "5.2":
                            windowsVersion = WindowsScan.WindowsVersion.Win2003;
                            break;

                        case "6.0":
                            windowsVersion = WindowsScan.WindowsVersion.WinVista;
                            break;

                        case "6.1":
                            windowsVersion = WindowsScan.WindowsVersion.Win7;
                            break;

                        case "6.2":
                            windowsVersion = WindowsScan.WindowsVersion.Win8;
                            break;

                        case "6.3":
                            windowsVersion = WindowsScan.WindowsVersion.Win8_1;
                            break;

                        case "10.":
                            windowsVersion = WindowsScan.WindowsVersion.Win10;
                            break;

                        default:
                            windowsVersion = WindowsScan.WindowsVersion.Other;
                            break;
                    }


                }

            }

            catch (Exception ex)
            {
                Log.Error(ex);
                return WindowsScan.WindowsVersion.Unknown;
            }

            return windowsVersion;
        }



        /// <summary>
        /// Splits the user string on backslashes: "DOM\bob" gives "DOM" and "bob", and a string of
        /// three parts gives its last two. An empty string has no second part, so the exception is
        /// swallowed and both fields stay unset.
        /// </summary>
        private static void GetLoggedOnUser(WindowsScan ws)
        {
            string domain_username = GetLoggedOnUsername();

            try
            {
                char delimiterChar = char.Parse(@"\");

                string[] strArr = domain_username.Split(delimiterChar.ToString().ToCharArray());
                if (strArr.Length == 3)
                {
                    ws.Userdomain = strArr[1];
                    ws.Username = strArr[2];
                }
                else
                {
                    ws.Userdomain = strArr[0];
                    ws.Username = strArr[1];
                }

                // "SchMgrDomain" environment variable is an override for the userdomain
                string schMgrDomain = Environment.GetEnvironmentVariable("SchMgrDomain");
                if (schMgrDomain != null && schMgrDomain != "" && schMgrDomain != ws.Userdomain)
                    ws.Userdomain = schMgrDomain;
            }
            catch
            {
            }

            // GetLoggedOnUserSID compares Userdomain with a profile's Domain, so a "." is swapped
            // for the computer name before that comparison.
            if (ws.Userdomain == ".")
                ws.Userdomain = ws.Computername;

            if (!string.IsNullOrEmpty(ws.Username))
            {
                GetLoggedOnUserSID(ws);
            }


        }

        /// <summary>
        /// Walks the hive names under HKEY_USERS and loads the Win32_UserProfile for each candidate
        /// SID. The first profile whose LocalPath and Domain equal Username and Userdomain,
        /// ignoring case, sets LoggedOnUserSID and ends the loop. If no hive matches,
        /// LoggedOnUserSID is left as it was.
        /// </summary>
        private static void GetLoggedOnUserSID(WindowsScan ws)
        {
            if (ws.IsWin2000) return;
            if (string.IsNullOrEmpty(ws.Username) || string.IsNullOrEmpty(ws.Userdomain)) return;

            try
            {
                string[] buffer = null;

                try
                {
                    buffer = Microsoft.Win32.Registry.Users.GetSubKeyNames();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }

                // If the hive names could not be read, the error is already logged and there is
                // nothing to walk.
                if (buffer == null) return;

                foreach (string sid in buffer)
                {
                    if (sid.Length > 10) //Not a Service User (HKEY_USERS\S-1-5-19 or higher)
                    {
                        // Because the name is longer than 10 characters, taking its last 8 cannot
                        // go out of range. A name ending in "_Classes" is skipped, leaving the
                        // user's own hive.
                        if ((sid.Substring(sid.Length - 8, 8).ToLower() != "_classes"))
                        {

                            try
                            {
                                ManagementScope scope = new ManagementScope(string.Format("\\\\{0}\\root\\CIMV2", "."));
                                //Profile SID
                                ManagementPath path = new ManagementPath("Win32_UserProfile.SID='" + sid + "'");
                                // Each profile object is disposed in the finally below. An error
                                // for one SID is logged and the loop goes on to the next.
                                ManagementObject classInstance = new ManagementObject(scope, path, null);

                                try
                                {
                                    if (classInstance["LocalPath"] != null && classInstance["LocalPath"].ToString().ToLowerInvariant() == ws.Username.ToLower() && classInstance["Domain"].ToString().ToLowerInvariant() == ws.Userdomain.ToLower())
                                    {
                                        ws.LoggedOnUserSID = sid;
                                        break;
                                    }
                                }

                                finally
                                {
                                    classInstance.Dispose();
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }


        /// <summary>
        /// Tries three sources in turn, each only while the result is still blank. First, loaded
        /// user profiles translated from SID to account name. Second, the first out argument of
        /// GetIdentity invoked on Win32_ComputerSystem. Third, the owner of a running explorer.exe
        /// looked up among enabled Win32_UserAccount rows. Every exception is swallowed into an
        /// empty result.
        /// </summary>
        private static string GetLoggedOnUsername()
        {
            string result = string.Empty;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ObjectQuery("SELECT Name,LocalPath,SID from Win32_UserProfile WHERE Loaded=True AND LocalPath IS NOT NULL")))
                {
                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        // Profiles whose path contains "windows" (system profiles) are skipped;
                        // the first other loaded profile is used.
                        if (queryObj == null || queryObj["LocalPath"] == null || queryObj["LocalPath"].ToString().ToLowerInvariant().Contains("windows"))
                            continue;

                        // The profile's account, "DOMAIN\user", is named by its SID; the profile path
                        // names only the user's folder.
                        result = new SecurityIdentifier(queryObj["SID"].ToString()).Translate(typeof(NTAccount)).Value;
                        break;
                    }
                }
            }
            catch
            {
                result = string.Empty; /*in case of no result, prevent statement to return null*/
            }


            if (string.IsNullOrWhiteSpace(result))
            {
                //If this fails try this
                try
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ObjectQuery("Select * from Win32_ComputerSystem")))
                    {
                        foreach (ManagementObject queryObj in searcher.Get())
                        {
                            // InvokeMethod writes the method's out parameters back into this
                            // array, so slot 0 holds the first one after the call. With several
                            // rows, the last one wins.
                            var identityArgs = new String[2];

                            queryObj.InvokeMethod("GetIdentity", identityArgs);

                            result = identityArgs[0] ?? string.Empty;

                        }
                    }
                }
                catch
                {
                    result = string.Empty;
                }
            }





            if (string.IsNullOrWhiteSpace(result))
            {
                //If that fails try this: (service can only see current active user)

                try
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ObjectQuery("SELECT Handle FROM Win32_Process WHERE Name = 'explorer.exe'")))
                    {
                        foreach (ManagementObject queryObj in searcher.Get())
                        {
                            using (ManagementObjectSearcher searcher2 = new ManagementObjectSearcher("select * from WIN32_UserAccount where disabled='false' and name='" + Convert.ToString(queryObj.InvokeMethod("GetOwner", null, null)["User"]).Replace("\\", "\\\\").Replace("'", "\\'") + "'"))
                            {
                                searcher2.Options.ReturnImmediately = true;
                                searcher2.Options.Rewindable = false;

                                foreach (ManagementBaseObject managementObject in searcher2.Get())
                                {
                                    result = managementObject["Caption"].ToString();
                                }
                            }
                        }
                    }
                }


                catch
                {
                    result = string.Empty;
                }

            }

            try
            {
                if (string.IsNullOrWhiteSpace(result)) return string.Empty;
                // A name without a backslash gets the "UNKNOWNDOM\" prefix, so "bob" becomes
                // "UNKNOWNDOM\bob". This keeps the domain-and-user split in GetLoggedOnUser
                // working.
                if (result.Contains(@"\")) return result;
                return "UNKNOWNDOM" + @"\" + result;
            }
            catch
            {
                return string.Empty;
            }
        }


    }
}
