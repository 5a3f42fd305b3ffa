/*
 * Static helpers for data access and text handling: they unwrap database null values, map
 * DataTable rows onto new objects through reflection, decide whether a field should be
 * overwritten, join array elements, escape text for bash double quotes, check regex patterns and
 * email addresses, and run work on a background thread with a time limit. DataTableToList and
 * DataRowToObject share PropertiesCache through GetCachedProperties, so the property list for a
 * type is stored and reused. Both mapping methods catch failures, log them and return null rather
 * than throwing.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Ralvorix.Service.Utilities.Strings;
using System.DirectoryServices.ActiveDirectory;
using System.Net.NetworkInformation;
using System.Threading;
using System.Web.Security;
using System.IO;
using System.Reflection;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;

namespace Ralvorix.Service.Utilities
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public static class Utils
    {
        /// <summary>
        /// Maps a type's hash code to its public properties; it fills lazily and is safe for
        /// concurrent callers.
        /// </summary>
        private static readonly ConcurrentDictionary<int, PropertyInfo[]> PropertiesCache = new ConcurrentDictionary<int, PropertyInfo[]>();

        public static bool Locked(object obj)
        {
            // True only when the value passes the DB-null check and converts to true, so a missing
            // value reads as not locked.
            return !Strings.MyStrings.IsDBNull(obj) && Convert.ToBoolean(obj);
        }

        public static T FixDbNull<T>(object o)
        {
            try
            {
                // A cast that fails gives default(T), not an exception; for example,
                // FixDbNull<long> on a boxed int 5 cannot unbox and returns 0.
                return (o == null || o is DBNull) ? default(T) : (T)o;
            }
            catch (Exception)
            {
                return default(T);
            }

        }

        public static bool IsRegexPatternValid(string pattern)
        {
            try
            {
                // The constructor parses the pattern, so an invalid or null pattern throws and the
                // method returns false.
                new Regex(pattern);
                return true;
            }
            catch
            {
            }
            
            return false;
        }

        /// <summary>
        /// Execute work with a timeout in milliseconds
        /// </summary>
        public static T DoWithTimeout<T>(Func<T> work, int timeoutMs)
        {
            T result = default(T);
            Thread thread = new Thread(() =>
            {
                // The result is captured by the closure and is only read after Join succeeds.
                result = work();
            })
            {
                IsBackground = true
            };
            thread.Start();
            if (thread.Join(timeoutMs) == false)
            {
                try
                {
                    thread.Abort();
                }
                catch { }
                finally
                {
                    // Thrown from finally, so a timeout always surfaces as TimeoutException even
                    // if Abort itself throws.
                    throw new TimeoutException();
                }
            }
            return result;
        }

        public static string EscapeBashString(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                var c = s[i];
                // These four characters stay special inside bash double quotes; for example, a$b"c
                // becomes a\$b\"c.
                if (c == '"' || c == '$' || c == '`' || c == '\\')
                    sb.Append('\\');
                sb.Append(c);
            }
            return sb.ToString();
        }

        public static string AssemblyDirectory
        {
            get
            {
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uriBuilder = new UriBuilder(codeBase);
                // The builder's path is still percent-encoded, so it is unescaped before the file
                // name is stripped.
                var path = Uri.UnescapeDataString(uriBuilder.Path);
                return Path.GetDirectoryName(path);
            }
        }

        public static string ConvertArray(Array myArray, string separator = ",")
        {
            if (myArray == null || myArray.Length == 0) return string.Empty;

            var result = string.Empty;
            switch (myArray.Length)
            {
                case 0:
                    return string.Empty;

                // A single element is returned as its own text, with no separator added.
                case 1:
                    if (myArray.GetValue(0) != null)
                        result = myArray.GetValue(0).ToString();
                    break;

                default:
                    for (int i = 0; i <= myArray.Length - 1; i++)
                    {
                        var value = myArray.GetValue(i);
                        switch (value)
                        {
                            // Null elements are skipped, and blank strings are skipped below, so
                            // neither leaves an empty slot between separators.
                            case null:
                                break;
                            case ushort ushortValue:
                                result = result + ushortValue + ek.bqw(-1798138667) + separator + ek.bqw(-1798138667);
                                break;
                            case string stringValue:
                                if (!string.IsNullOrWhiteSpace(stringValue))
                                    result = result + stringValue + ek.bqw(-1798138667) + separator + ek.bqw(-1798138667);
                                break;
                            default:
                                result = result + value + ek.bqw(-1798138667) + separator + ek.bqw(-1798138667);
                                break;
                        }
                    }
                    // Cuts the separator length plus one character off the end to drop the
                    // trailing separator, then trims.
                    result = Strings.MyStrings.Left(result, result.Length - separator.Length - 1).Trim();
                    break;
            }

            return result;
        }

        public static string GetValueOrNull(this Dictionary<string, string> dictionary, string key)
        {
            if (dictionary == null || dictionary.Count == 0)
                return null;
            // A non-empty dictionary with a null key throws from TryGetValue, and a missing key
            // gives null.
            return dictionary.TryGetValue(key, out var valueToReturn) ? valueToReturn : null;
        }

        public static T GetValueToAssign<T>(T oldValue, T newValue, bool? lockFieldValue = null, bool onlyOverwriteEmptyValues = false)
        {
            // A null or false lock behaves the same as no lock.
            if (lockFieldValue == true) return oldValue;


            if (typeof(T) == typeof(string))
            {
                // With onlyOverwriteEmptyValues set, a string is replaced only when the old one is
                // null, empty or whitespace.
                return (!onlyOverwriteEmptyValues || string.IsNullOrWhiteSpace(oldValue as string)) ? newValue : oldValue;
            }

            // Other types are kept only when the flag is set and the old value is neither null nor
            // default; for int, an old 0 is replaced by 5, but an old 3 is kept.
            return ((!(onlyOverwriteEmptyValues && !Equals(oldValue, default(T)) && oldValue != null)) ? newValue : oldValue);
        }

        private static PropertyInfo[] GetCachedProperties(Type type)
        {
            return PropertiesCache.GetOrAdd(type.GetHashCode(), _ => type.GetProperties());
        }

        public static List<T> DataTableToList<T>(this DataTable table) where T : class, new()
        {
            try
            {
                var list = new List<T>();
                var properties =
                    GetCachedProperties(typeof(T)).Where(p => table.Columns.Contains(p.Name)).ToArray();
                foreach (var row in table.Rows)
                {
                    list.Add(DataRowToObject<T>((DataRow)row, properties));
                }

                return list;
            }
            catch (Exception ex)
            {
                Logging.Logging.Info(ex, ek.bqw(-1798142849));
                // Any failure yields null instead of a partial or empty list.
                return null;
            }
        }

        public static T DataRowToObject<T>(this DataRow row, PropertyInfo[] properties = null) where T : class, new()
        {
            try
            {
                T obj = new T();
                // Without a list it tries every public property, and those with no matching column
                // fail and are skipped one by one.
                foreach (var property in properties ?? GetCachedProperties(obj.GetType()))
                {
                    if (!property.CanWrite) continue;
                    try
                    {
                        // Enums are parsed from the column text, ignoring case. Other values are
                        // converted to the underlying type of a Nullable, and a DBNull that cannot
                        // convert leaves the property at its default.
                        property.SetValue(obj, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, row[property.Name].ToString(), true) : Convert.ChangeType(row[property.Name], Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType), null);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                return obj;
            }
            catch (Exception ex)
            {
                Logging.Logging.Info(ex, ek.bqw(-1798142929));
                return default(T);
            }
        }

        public static bool IsValidEmailAddress(string emailAddress)
        {
            // Blank input is rejected before the pattern is applied.
            if (string.IsNullOrWhiteSpace(emailAddress)) return false;
            return Regex.IsMatch(emailAddress, ek.bqw(-1798142959), RegexOptions.IgnoreCase);
        }
    }

}
