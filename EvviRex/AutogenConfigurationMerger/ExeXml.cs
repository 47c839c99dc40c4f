/*
 * Reads and edits an exe.xml launch list so this tool is, or stops being, started with the
 * simulator. An instance loads the file once when constructed. EnsureInstalled adds one
 * Launch.Addon entry named AutogenConfigurationMerger only when none exists and then saves, while
 * RemoveApplication drops every such entry and always saves. CreateNew writes a fresh file holding
 * only that entry.
 */
using EvviRex.FSUtils;
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using System.Xml;

namespace EvviRex.AutogenConfigurationMerger
{
    public class ExeXml
    {
        private XmlDocument exeXml;
        private XmlElement xmlRoot;
        private string xmlPath;

        /// <summary>
        /// Load throws for a missing or malformed file; the caller in this program checks
        /// File.Exists first.
        /// </summary>
        public ExeXml(string path)
        {
            xmlPath = path;

            exeXml = new XmlDocument();
            exeXml.Load(xmlPath);

            xmlRoot = exeXml.DocumentElement;
        }

        public void EnsureInstalled(string installFolder)
        {
            if (!CheckInstalled())
            {
                AddApplication(installFolder);
                exeXml.Save(xmlPath);
            }
        }

        /// <summary>
        /// Looks only at Launch.Addon elements directly under the root and matches Name exactly,
        /// case included.
        /// </summary>
        private bool CheckInstalled()
        {
            // check if we already are installed
            foreach (XmlNode node in xmlRoot.SelectNodes("Launch.Addon"))
            {
                var name = node.SelectSingleNode("Name");
                if (name != null && name.InnerText == "AutogenConfigurationMerger")
                {
                    return true;
                }
            }

            return false;
        }

        public void RemoveApplication()
        {
            // look for our own entries; the selection is copied first, so removing a node cannot
            // cut the walk over it short
            foreach (XmlNode node in xmlRoot.SelectNodes("Launch.Addon").Cast<XmlNode>().ToList())
            {
                var name = node.SelectSingleNode("Name");
                if (name != null && name.InnerText == "AutogenConfigurationMerger")
                {
                    // remove it
                    xmlRoot.RemoveChild(node);
                }
            }

            exeXml.Save(xmlPath);
        }

        /// <summary>
        /// Builds the entry in memory; EnsureInstalled saves it. Path is installFolder plus the
        /// running executable's file name, e.g. C:\Tools\AutogenConfigurationMerger.exe. Setting
        /// InnerText escapes XML characters, so nothing is escaped by hand here.
        /// </summary>
        private void AddApplication(string installFolder)
        {
            XmlNode newNode = exeXml.CreateNode("element", "Launch.Addon", string.Empty);

            XmlNode name = exeXml.CreateNode("element", "Name", string.Empty);
            name.InnerText = "AutogenConfigurationMerger";

            XmlNode disabled = exeXml.CreateNode("element", "Disabled", string.Empty);
            disabled.InnerText = "False";

            XmlNode manualload = exeXml.CreateNode("element", "ManualLoad", string.Empty);
            manualload.InnerText = "False";

            XmlNode path = exeXml.CreateNode("element", "Path", string.Empty);

            path.InnerText = installFolder + "\\" + Path.GetFileName(Application.ExecutablePath);

            newNode.AppendChild(name);
            newNode.AppendChild(disabled);
            newNode.AppendChild(manualload);
            newNode.AppendChild(path);

            xmlRoot.AppendChild(newNode);
        }

        /// <summary>
        /// Overwrites any file at path. installFolder is escaped by hand because it is written as
        /// raw text, unlike in AddApplication, which goes through InnerText.
        /// </summary>
        public static void CreateNew(string path, string installFolder)
        {
            StreamWriter writer = new StreamWriter(path);

            writer.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            writer.WriteLine("<SimBase.Document Type=\"Launch\" version=\"1,0\">");
            writer.WriteLine("  <Descr>Launch</Descr>");
            writer.WriteLine("  <Filename>EXE.xml</Filename>");
            writer.WriteLine("  <Disabled>False</Disabled>");
            writer.WriteLine("  <Launch.Addon>");
            writer.WriteLine("    <Name>AutogenConfigurationMerger</Name>");
            writer.WriteLine("    <Disabled>False</Disabled>");
            writer.WriteLine("    <ManualLoad>False</ManualLoad>");
            writer.WriteLine("    <Path>{0}\\{1}</Path>", SecurityElement.Escape(installFolder), Path.GetFileName(Application.ExecutablePath));
            writer.WriteLine("  </Launch.Addon>");
            writer.WriteLine("</SimBase.Document>");

            writer.Close();
        }
    }
}
