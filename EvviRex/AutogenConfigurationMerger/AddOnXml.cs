/*
 * Builds a list of scenery folders that Prepar3D v3, v4 and v5 add-on packages declare, and writes
 * the add-on.xml that registers this tool with Prepar3D. The constructor reads the shared
 * add-ons.cfg under ProgramData, then the per-user one under roaming AppData. Each active package
 * section leads to that package's add-on.xml, whose Scenery components are resolved to folders and
 * appended to one list. Callers read the result by enumerating the object. Any other simulator
 * version leaves the list empty, and the static installer method needs no instance.
 */
using EvviRex.FSUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;

namespace EvviRex.AutogenConfigurationMerger
{
    /// <summary>
    /// One scenery folder found through an add-on package, kept together with the add-on.xml it
    /// came from so the caller can log both.
    /// </summary>
    public class AddOnItem
    {
        public string SourceXML { get; set; }
        /// <summary>
        /// Lowercased when the component gave an absolute path; otherwise the component path joined
        /// onto the add-on.xml folder or the simulator root.
        /// </summary>
        public string Path { get; set; }
    }

    public class AddOnXml : System.Collections.IEnumerable
    {
        /// <summary>
        /// Filled only while the constructor runs. Entries keep file order, shared config first,
        /// and duplicates are not removed.
        /// </summary>
        private List<AddOnItem> sceneryItems;
        /// <summary>
        /// Simulator root, used to resolve relative component paths and to reject components that
        /// resolve to the root itself.
        /// </summary>
        private string fsPath;

        public AddOnXml(FSVersion fsVersion, string path)
        {
            sceneryItems = new List<AddOnItem>();
            fsPath = path;

            // Stays 0 for FSX and older Prepar3D versions, which skips all reading below.
            int version = 0;
            if (fsVersion == FSVersion.Prepar3Dv3)
            {
                version = 3;
            }
            else if (fsVersion == FSVersion.Prepar3Dv4)
            {
                version = 4;
            }
            else if (fsVersion == FSVersion.Prepar3Dv5)
            {
                version = 5;
            }
            
            if (version != 0)
            {
                // Shared file, e.g. %ProgramData%\Lockheed Martin\Prepar3D v4\add-ons.cfg; a
                // missing file is simply skipped.
                string add_ons_cfg = string.Format("{0}\\Lockheed Martin\\Prepar3D v{1}\\add-ons.cfg", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), version);
                Logger.Instance.AddEntry("Trying to read add-on.xml files from " + add_ons_cfg);
                if (File.Exists(add_ons_cfg))
                {
                    ParseAddOnsCfg(add_ons_cfg);
                }

                // The per-user file is read second, so its packages are appended after, never
                // instead of, those from the shared file.
                add_ons_cfg = string.Format("{0}\\Lockheed Martin\\Prepar3D v{1}\\add-ons.cfg", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), version);
                Logger.Instance.AddEntry("Trying to read add-on.xml files from " + add_ons_cfg);
                if (File.Exists(add_ons_cfg))
                {
                    ParseAddOnsCfg(add_ons_cfg);
                }
            }
        }
        
        /// <summary>
        /// Walks add-ons.cfg line by line, remembering the path and active values of the current
        /// package section. A section is handed on only when the next [Package header arrives or
        /// the file ends, so the first header flushes an empty path that ProcessCfgEntry ignores.
        /// </summary>
        private void ParseAddOnsCfg(string cfgPath)
        {
            string currentPath = string.Empty;
            bool currentActive = false;

            using (StreamReader reader = new StreamReader(cfgPath))
            {
                while (!reader.EndOfStream)
                {
                    // Lowercasing makes key matching case-insensitive but also lowercases the
                    // stored path value: Path=D:\Addons\Town gives pair[1] = d:\addons\town.
                    string line = reader.ReadLine().ToLower();
                    string[] pair = line.Split('=');

                    if (line.StartsWith("[package"))
                    {
                        ProcessCfgEntry(currentPath, currentActive);

                        currentPath = string.Empty;
                        currentActive = false;
                    }
                    else if (line.StartsWith("path"))
                    {
                        currentPath = pair[1];
                    }
                    else if (line.StartsWith("active"))
                    {
                        // Only true or false (any case) convert; any other value makes
                        // Convert.ToBoolean throw a FormatException out of the constructor.
                        currentActive = Convert.ToBoolean(pair[1]);
                    }
                }
            }

            // Flushes the last section, which has no following header.
            ProcessCfgEntry(currentPath, currentActive);
        }

        /// <summary>
        /// An entry without an Active line keeps currentActive false and is skipped, as is one
        /// without a Path line.
        /// </summary>
        private void ProcessCfgEntry(string path, bool active)
        {
            if (path != string.Empty & active)
            {
                ParseAddOnXml(Path.Combine(path, "add-on.xml"));
            }
        }

        /// <summary>
        /// Adds one AddOnItem per usable Scenery component of a single add-on.xml. Any exception,
        /// such as a missing file, bad XML or a component lacking a Category or Path element, is
        /// logged and ends this file; items already added from it stay in the list.
        /// </summary>
        private void ParseAddOnXml(string xmlPath)
        {
            try
            {
                XmlDocument addOnXml = new XmlDocument();
                addOnXml.Load(xmlPath);

                XmlElement xmlRoot = addOnXml.DocumentElement;

                // first check if this folder has a custom autogen defined in order to skip it
                foreach (XmlNode node in xmlRoot.SelectNodes("AddOn.Component"))
                {
                    // Category is compared lowercased, so Autogen and AUTOGEN both match, and the
                    // return leaves the list untouched for this file.
                    if (node.SelectSingleNode("Category").InnerText.ToLower() == "autogen")
                    {
                        Logger.Instance.AddEntry("Skipping entry, because it loads custom autogen via add-on.xml already " + xmlPath);
                        return;
                    }
                }

                // now check all areas
                foreach (XmlNode node in xmlRoot.SelectNodes("AddOn.Component"))
                {
                    if (node.SelectSingleNode("Category").InnerText.ToLower() == "scenery")
                    {
                        // Lowercased before any lookup, so absolute paths end up stored in
                        // lowercase.
                        string addonpath = node.SelectSingleNode("Path").InnerText.ToLower();

                        if (Path.GetFileName(addonpath) == "scenery")
                        {
                            // A path whose last folder is "scenery" is moved up to its parent, so
                            // "x\scenery" becomes "x".
                            addonpath = Path.GetDirectoryName(addonpath);
                        }

                        // check if this is an absolute path
                        if (addonpath.Contains(":"))
                        {
                            // Absolute paths are added without checking that the folder exists or
                            // differs from the simulator root.
                            AddOnItem addOn = new AddOnItem();
                            addOn.Path = addonpath;
                            addOn.SourceXML = xmlPath;
                            sceneryItems.Add(addOn);
                        }
                        else
                        {
                            // A relative path is tried first beside add-on.xml, then under the
                            // simulator root: add-on.xml in D:\Pkg with Path town gives
                            // D:\Pkg\town, else fsPath\town.
                            string absoluteAddOnPath = Path.Combine(Path.GetDirectoryName(xmlPath), addonpath);
                            string fspathAddOnPath = Path.Combine(fsPath, addonpath);

                            // ignore this is the path points to the FS root in order to prevent seeing it as scenery instead of an addon
                            if (Directory.Exists(absoluteAddOnPath))
                            {
                                // Plain case-insensitive string comparison with fsPath.
                                if (absoluteAddOnPath.ToLower() == fsPath.ToLower())
                                {
                                    Logger.Instance.AddEntry("Skipping entry, because it points to FS root" + xmlPath);
                                }
                                else
                                {
                                    AddOnItem addOn = new AddOnItem();
                                    addOn.Path = absoluteAddOnPath;
                                    addOn.SourceXML = xmlPath;
                                    sceneryItems.Add(addOn);
                                }
                            }
                            else if (Directory.Exists(fspathAddOnPath))
                            {
                                // Reached only when no such folder exists beside add-on.xml; the
                                // same root check applies.
                                if (fspathAddOnPath.ToLower() == fsPath.ToLower())
                                {
                                    Logger.Instance.AddEntry("Skipping entry, because it points to FS root" + xmlPath);
                                }
                                else
                                {
                                    AddOnItem addOn = new AddOnItem();
                                    addOn.Path = fspathAddOnPath;
                                    addOn.SourceXML = xmlPath;
                                    sceneryItems.Add(addOn);
                                }
                            }
                            else
                            {
                                // The log names only the add-on.xml-relative candidate, although
                                // the root-relative one was tried as well.
                                Logger.Instance.AddEntry("Skipping entry, because folder " + absoluteAddOnPath + " not found " + xmlPath);
                            }
                        }
                    }
                }
            }
            catch
            {
                Logger.Instance.AddEntry(string.Format("Error while trying to read {0}, skipping this file ", xmlPath));
            }
        }

        /// <summary>
        /// Non-generic enumerator, so the caller's foreach casts each object to AddOnItem; items
        /// are yielded lazily from the live list.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach (AddOnItem item in sceneryItems)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Writes add-on.xml into Documents\Prepar3D v4 Add-ons or v5 Add-ons under an
        /// AutogenConfigurationMerger folder, creating the folder if needed. The file declares one
        /// EXE component pointing at AutogenConfigurationMerger.exe inside installFolder.
        /// </summary>
        public static void InstallACMAddonXml(string installFolder, FSVersion version)
        {
            // default is p3dv4, override for v5
            int p3dversion = (version == FSVersion.Prepar3Dv5) ? 5: 4;
            string p3d_addon_folder = string.Format("Prepar3D v{0} Add-ons", p3dversion);

            string p3dadonpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), p3d_addon_folder, "AutogenConfigurationMerger");
            string addonXmlPath = Path.Combine(p3dadonpath, "add-on.xml");

            if (!Directory.Exists(p3dadonpath))
            {
                Directory.CreateDirectory(p3dadonpath);
            }

            // This StreamWriter constructor replaces any existing file and writes UTF-8, matching
            // the declaration written next.
            StreamWriter writer = new StreamWriter(addonXmlPath);

            writer.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            writer.WriteLine("<SimBase.Document Type=\"AddOnXml\" version=\"4,0\" id=\"add-on\">");
            writer.WriteLine("  <AddOn.Name>AutogenConfigurationMerger</AddOn.Name>");
            writer.WriteLine("  <AddOn.Description>SimAddonStudio.example AutogenConfigurationMerger tool to merge autogen configurations</AddOn.Description>");
            writer.WriteLine("  <AddOn.Component>");
            writer.WriteLine("    <Name>AutogenConfigurationMerger</Name>");
            writer.WriteLine("    <Category>EXE</Category>");
            // installFolder is escaped for XML. A null value gives a path that starts with a
            // backslash.
            writer.WriteLine("    <Path>{0}\\AutogenConfigurationMerger.exe</Path>", SecurityElement.Escape(installFolder));
            writer.WriteLine("  </AddOn.Component>");
            writer.WriteLine("</SimBase.Document>");

            writer.Close();

            Logger.Instance.AddEntry(string.Format("Installed to {0}", addonXmlPath));
        }
    }
}
