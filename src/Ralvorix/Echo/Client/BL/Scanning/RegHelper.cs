/*
 * Reads and writes values under HKEY_LOCAL_MACHINE\SOFTWARE, with every path given relative to
 * that root. Each method opens its key afresh from the shared root handle, does one operation and
 * closes the key before returning, so no call depends on another having run first. Readers return
 * a fallback (null, 0 or a fixed date) for a missing key, a missing value or an error raised after
 * the key is open. Writers create a missing key and swallow errors from setting the value, while
 * errors from opening or creating the key reach the caller.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using Ralvorix.Echo.Client.Tools;

namespace Ralvorix.Echo.Client.BL.Scanning
{
	public static class RegHelper
	{
		/// <summary>
		/// Shared root for every method; the subkeys opened from it are closed by each call, but
		/// the root handle itself stays open.
		/// </summary>
		static readonly RegistryKey HklmKey = Registry.LocalMachine;

		/// <summary>
		/// Returns subkey name mapped to that subkey's values (value name to raw data), or null
		/// when the key is missing or any read fails. A key with children yields one entry per
		/// child and its own values are skipped, e.g. SOFTWARE\A with children X and Y gives {X,
		/// Y}; a leaf SOFTWARE\A gives the single entry {A}.
		/// </summary>
		public static Dictionary<string, Dictionary<string, object>> ReadAllItems(string subKey)
		{
			var hklm = HklmKey;
			var hkRun = hklm.OpenSubKey(@"SOFTWARE\" + subKey);
			if (hkRun == null) return null;

			try
			{
				var keyNames = hkRun.GetSubKeyNames();
				var result = new Dictionary<string, Dictionary<string, object>>();
				if (keyNames.Length > 0)
				{
					foreach (var s in keyNames)
					{
						// Each child is reopened by its full path from the root; a child that
						// cannot be opened makes the whole call return null, discarding entries
						// already read.
						var hkRunItem = hklm.OpenSubKey(@"SOFTWARE\" + subKey + @"\" + s);

						ReadItem(result, hkRunItem, s);

						hkRunItem.Close();
						hkRunItem.Dispose();
					}
				}
				else
				{
					ReadItem(result, hkRun, subKey);
				}
				return result;
			}
			catch
			{
				return null;
			}
			finally
			{
				hkRun.Close();
				hkRun.Dispose();
			}
		}

        /// <summary>
        /// Data is stored as GetValue returns it (string, int, string[], byte[] and so on);
        /// result.Add would throw on a repeated s, which the caller's catch turns into null.
        /// </summary>
        private static void ReadItem(Dictionary<string, Dictionary<string, object>> result, RegistryKey key, string s)
        {
            // retrieve all values
            string[] valueNames = key.GetValueNames();
            var itemData = new Dictionary<string, object>();
            foreach (string valueName in valueNames)
            {
                itemData.Add(valueName, key.GetValue(valueName));
            }
            result.Add(s, itemData);
        }

        /// <summary>
        /// A missing value gives null through the cast; a value of another kind, such as a DWORD,
        /// fails the cast, which is caught and also gives null.
        /// </summary>
        public static string ReadString(string subKey, string valueName)
		{
			RegistryKey hkRun = HklmKey.OpenSubKey(@"SOFTWARE\" + subKey);
			if (hkRun == null) return null;

			try
			{
				return (string)hkRun.GetValue(valueName);
			}
			catch
			{
				return null;
			}
			finally
			{
				hkRun.Close();
				hkRun.Dispose();
			}
		}

		/// <summary>
		/// Same fallbacks as ReadString; only a REG_MULTI_SZ value, returned by GetValue as
		/// string[], casts successfully.
		/// </summary>
		public static string[] ReadMultiString(string subKey, string valueName)
		{
			RegistryKey hkRun = HklmKey.OpenSubKey(@"SOFTWARE\" + subKey);
			if (hkRun == null) return null;

			try
			{
				return (string[])hkRun.GetValue(valueName);
			}
			catch
			{
				return null;
			}
			finally
			{
				hkRun.Close();
				hkRun.Dispose();
			}
		}

		/// <summary>
		/// Parses the value's text, so a GUID written by WriteGuid round-trips. A missing key or
		/// value returns null quietly; text that is not a GUID is logged and returns null.
		/// </summary>
		public static Guid? ReadGuid(string subKey, string valueName)
		{
			RegistryKey hkRun = HklmKey.OpenSubKey(@"SOFTWARE\" + subKey);
			if(subKey == null || hkRun == null) return null;
			try
			{
				var keyObj = hkRun.GetValue(valueName);
                if(keyObj == null)
                    return null;
                return new Guid(keyObj.ToString());
			}
			catch (Exception ex)
			{
                Log.Error(ex);
                return null;
			}
			finally
			{
				hkRun.Close();
				hkRun.Dispose();
			}
		}

        /// <summary>
        /// Convert.ToInt32(null) is 0, so a missing value, a missing key and unconvertible data all
        /// look like a stored zero; a string value "42" converts to 42.
        /// </summary>
        public static int ReadDword(string subKey, string valueName)
		{
			RegistryKey hkRun = HklmKey.OpenSubKey(@"SOFTWARE\" + subKey);
			if (hkRun == null) return 0;

			try
			{
				return Convert.ToInt32(hkRun.GetValue(valueName));
			}
			catch
			{
				return 0;
			}
			finally
			{
				hkRun.Close();
				hkRun.Dispose();
			}
		}

		public static DateTime ReadDate(string subKey, string valueName)
		{
			var defaultDate = DateTime.ParseExact("1979-11-17", "yyyy-MM-dd", CultureInfo.InvariantCulture);

			RegistryKey hkRun = HklmKey.OpenSubKey(@"SOFTWARE\" + subKey);
			if (hkRun == null) return defaultDate;
			try
			{
				// Only exact yyyy-MM-dd text parses, as WriteDate stores it: "2020-03-05"
				// succeeds, "2020-3-5" or a missing value falls back to the fixed date.
				return DateTime.ParseExact(hkRun.GetValue(valueName).ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
			}
			catch
			{
				return defaultDate;
			}
			finally
			{
				hkRun.Close();
				hkRun.Dispose();
			}

		}

        // Write a key's date value to the registry
        public static void WriteDate(string subKey, string valueName, DateTime dateTime)
        {
            RegistryKey hklm = HklmKey;
            // Opened writable because SetValue needs write access; CreateSubKey handles a missing
            // key and also creates any missing parent keys.
            RegistryKey tmpKey = hklm.OpenSubKey(@"SOFTWARE\" + subKey, true);
            if (tmpKey == null)
            {
                tmpKey = hklm.CreateSubKey(@"SOFTWARE\" + subKey);
            }

            if (tmpKey != null) {
                try
                {
                    // Invariant yyyy-MM-dd text stored as REG_SZ so ReadDate can parse it back.
                    tmpKey.SetValue(valueName, dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                }
                catch
                {

                }
                finally
                {
                    tmpKey.Close();
                    tmpKey.Dispose();
                }
            }
        }

        // Write a key's dword value to the registry
        public static void WriteDword(string subKey, string valueName, int number)
        {
            RegistryKey hklm = HklmKey;
            RegistryKey tmpKey = hklm.OpenSubKey(@"SOFTWARE\" + subKey, true);
            if (tmpKey == null)
            {
                tmpKey = hklm.CreateSubKey(@"SOFTWARE\" + subKey);
            }

            if (tmpKey != null)
            {
                try
                {
                    tmpKey.SetValue(valueName, number);
                }
                catch
                {

                }
                finally
                {
                    tmpKey.Close();
                    tmpKey.Dispose();
                }
            }
        }

        public static void WriteGuid(string subKey, string valueName, Guid guid)
        {
            RegistryKey hklm = HklmKey;
            RegistryKey tmpKey = hklm.OpenSubKey(@"SOFTWARE\" + subKey, true);
            if (tmpKey == null)
            {
                tmpKey = hklm.CreateSubKey(@"SOFTWARE\" + subKey);
            }

            if (tmpKey != null)
            {
                try
                {
                    // Guid is not a registry type, so SetValue stores its ToString text as REG_SZ,
                    // the form ReadGuid parses.
                    tmpKey.SetValue(valueName, guid);
                }
                catch
                {

                }
                finally
                {
                    tmpKey.Close();
                    tmpKey.Dispose();
                }
            }
        }

        // Write a key's string value to the registry
        public static void WriteString(string subKey, string valueName, string str)
        {
            RegistryKey hklm = HklmKey;
            RegistryKey tmpKey = hklm.OpenSubKey(@"SOFTWARE\" + subKey, true);
            if (tmpKey == null)
            {
                tmpKey = hklm.CreateSubKey(@"SOFTWARE\" + subKey);
            }

            if (tmpKey != null)
            {
                try
                {
                    tmpKey.SetValue(valueName, str);
                }
                catch
                {

                }
                finally
                {
                    tmpKey.Close();
                    tmpKey.Dispose();
                }
            }
        }

        // Write a key's MULTI-STRING value to the registry
        public static void WriteMultiString(string subKey, string valueName, string[] multiStr)
        {
            RegistryKey hklm = HklmKey;
            RegistryKey tmpKey = hklm.OpenSubKey(@"SOFTWARE\" + subKey, true);
            if (tmpKey == null)
            {
                tmpKey = hklm.CreateSubKey(@"SOFTWARE\" + subKey);
            }

            if (tmpKey != null)
            {
                try
                {
                    // A string[] is stored as REG_MULTI_SZ; a null array makes SetValue throw,
                    // which is swallowed and leaves any existing value as it was.
                    tmpKey.SetValue(valueName, multiStr);
                }
                catch
                {

                }
                finally
                {
                    tmpKey.Close();
                    tmpKey.Dispose();
                }
            }
        }

        /// <summary>
        /// Ensures the key exists and releases the handle; an existing key and its values are left
        /// untouched.
        /// </summary>
        public static void CreateKey(string subKey)
        {
            RegistryKey hklm = HklmKey;
            RegistryKey tmpKey = hklm.OpenSubKey(@"SOFTWARE\" + subKey, true);
            if (tmpKey == null)
            {
                tmpKey = hklm.CreateSubKey(@"SOFTWARE\" + subKey);
            }

            if (tmpKey != null)
            {
                tmpKey.Dispose();
            }
        }

        // Delete a key's value from the registry
        public static void DeleteKey(string subKey, string keyToDelete)
        {
            using (var tmpKey = HklmKey.OpenSubKey(@"SOFTWARE\" + subKey, true))
            {
                if (tmpKey == null)
                {
                    return;
                }
                // Removes a named value, not a subkey; false makes a missing value a no-op, just
                // as a missing key returns above.
                tmpKey.DeleteValue(keyToDelete, false);
            }
        }

		// Delete all of key's values
		public static void DeleteAllSubKeys(string regKey)
		{
			using (var tmpKey = HklmKey.OpenSubKey(@"SOFTWARE\" + regKey, true))
			{
				if (tmpKey == null) return;
				// Only value names are enumerated, so the key itself and its subkeys remain.
				var subKeys = tmpKey.GetValueNames();
				foreach (var subKey in subKeys)
				{
					tmpKey?.DeleteValue(subKey, false);
				}
			}
		}

		// Delete all of key's sub-keys and sub-key trees
		public static void DeleteAllSubKeyTrees(string regKey)
		{
			using (var tmpKey = HklmKey.OpenSubKey(@"SOFTWARE\" + regKey, true))
			{
				if (tmpKey == null) return;
				// Each direct child is removed with everything beneath it; values stored directly
				// on regKey remain.
				var subKeys = tmpKey.GetSubKeyNames();
				foreach (var subKey in subKeys)
				{
					tmpKey?.DeleteSubKeyTree(subKey, false);
				}
			}
		}
	}

}
