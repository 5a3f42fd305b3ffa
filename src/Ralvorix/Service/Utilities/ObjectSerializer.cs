/*
 * Writes an object to a file and reads it back. XmlSerializer is chosen when the filename's last
 * extension is xml, and Json.NET otherwise. Both methods require the directory to exist and join
 * it to the filename with a backslash, so the same path and name rules apply when reading as when
 * writing.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Ralvorix.Service.Utilities
{
    public class ObjectSerializer
    {
        public void Serialize(object obj, string path, string filename)
        {
            if (!Directory.Exists(path))
                throw new Exception("Specified directory does not exist: " + path + "\\, please check settings.");
            // A backslash is added only when the path lacks one, so "C:\data" plus "a.json" gives
            // "C:\data\a.json".
            var full = path + (path.EndsWith("\\") ? string.Empty : "\\") + filename;

            // Makes sure the file exists first; both writers below replace any earlier content.
            if (!File.Exists(full))
                File.Create(full).Dispose();

            if (fileTypeFromFilename(filename).Equals("xml"))
            {
                var x = new System.Xml.Serialization.XmlSerializer(obj.GetType());
                using (System.IO.TextWriter writer = new StreamWriter(full))
                {
                    x.Serialize(writer, obj);
                }
            }
            else
            {
                // Writes indented JSON; reference loops are skipped instead of causing an error.
                var json = JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                File.WriteAllText(full, json);
            }
        }

        public Object DeSerialize(Type type, string path, string filename)
        {
            Object obj = null;
            if (!Directory.Exists(path))
                throw new Exception("Specified directory does not exist: " + path + "\\, please check settings.");
            var full = path + (path.EndsWith("\\") ? string.Empty : "\\") + filename;

            // Unlike Serialize, a missing file is an error here rather than being created.
            if (!File.Exists(full))
                throw new Exception("Specified file does not exist: " + full + "\\, please check settings.");

            if (fileTypeFromFilename(filename).Equals("xml"))
            {
                var x = new System.Xml.Serialization.XmlSerializer(type);
                using (System.IO.TextReader writer = new StreamReader(full))
                {
                    obj = x.Deserialize(writer);
                }
            }
            else
            {
                var json = File.ReadAllText(full);
                obj = JsonConvert.DeserializeObject(json, type);
            }

            return obj;
        }

        private static string fileTypeFromFilename(string filename)
        {
            // Only the text after the last dot counts, compared in lower case, so
            // "data.backup.XML" yields "xml". A name without a dot yields the whole name
            // lowercased, which selects JSON.
            var parts = filename.Split('.');
            var extension = parts[parts.Length - 1].ToLowerInvariant();
            return extension;
        }
    }
}
