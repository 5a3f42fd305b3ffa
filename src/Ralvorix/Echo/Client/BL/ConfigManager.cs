/*
 * Saves and loads a list of configuration items as XML text in DalteLorConfig.txt in the
 * application's base directory. ToXml and FromXml convert between the list and text, while
 * SaveConfigToFile and LoadConfigFromFile move that text to and from the file. A save is therefore
 * serialize then write, and a load is read then deserialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Ralvorix.Echo.Server.Domain.Model;

namespace Ralvorix.Echo.Client.BL
{
    /// <summary>
    /// Configuration Manager that serializes DalteLorConfigItems and stores them on the filesystem
    /// </summary>
    public class ConfigManager
    {
        string configFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DalteLorConfig.txt");

        public ConfigManager()
        {

        }

        public string ToXml(List<DalteLorConfigItem> configItems)
        {
            XmlSerializer serializer = new XmlSerializer(configItems.GetType());
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    serializer.Serialize(xmlWriter, configItems);
                    return textWriter.ToString();
                }
            }
        }

        public List<DalteLorConfigItem> FromXml(string xml)
        {


            XmlSerializer serializer = new XmlSerializer(typeof(List<DalteLorConfigItem>));
            // The text becomes UTF-16 bytes, matching the utf-16 declaration that ToXml writes
            // through its StringWriter. An empty string, which LoadConfigFromFile returns for a
            // missing file, makes Deserialize throw.
            using (MemoryStream xmlStream = new MemoryStream(UnicodeEncoding.Unicode.GetBytes(xml)))
            {
                return (List<DalteLorConfigItem>)serializer.Deserialize(xmlStream);
            }
        }

        public void SaveConfigToFile(string configfile)
        {
            // Overwrites any existing file. The path is fixed when the object is created, so the
            // parameter supplies the contents, not a file name.
            System.IO.File.WriteAllText(configFilePath, configfile);
        }

        public string LoadConfigFromFile()
        {
            if (System.IO.File.Exists(configFilePath))
                return System.IO.File.ReadAllText(configFilePath);
            else
                return string.Empty;
        }
    }
}
