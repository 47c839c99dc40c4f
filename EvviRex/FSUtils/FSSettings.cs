using System;
using System.IO;
using System.Xml.Linq;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// The user's settings, kept between runs in FSSettings.xml under the user's application data.
    /// Each property is stored as an element of the same name.
    /// </summary>
    public class FSSettings
    {
        public string FS2004Path { get; set; }
        public string FSXPath { get; set; }
        public string FSXSEPath { get; set; }
        public string P3DPath { get; set; }
        public string P3Dv2Path { get; set; }
        public string P3Dv3Path { get; set; }
        public string P3Dv4Path { get; set; }
        public string P3Dv5Path { get; set; }
        public FSVersion PreferredFSVersion { get; set; }
        public string ModelDefPath { get; set; }

        private static string SettingsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvviRex", "FSSettings.xml"); }
        }

        public FSSettings()
        {
            if (!File.Exists(SettingsFile))
                return;

            foreach (XElement element in XDocument.Load(SettingsFile).Root.Elements())
            {
                var property = GetType().GetProperty(element.Name.LocalName);
                if (property != null)
                    property.SetValue(this, property.PropertyType == typeof(FSVersion) ? Enum.Parse(typeof(FSVersion), element.Value) : element.Value);
            }
        }

        public void Save()
        {
            var root = new XElement("FSSettings");
            foreach (var property in GetType().GetProperties())
            {
                object value = property.GetValue(this);
                if (value != null)
                    root.Add(new XElement(property.Name, value));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            root.Save(SettingsFile);
        }
    }
}
