/*
 * Merges autogen configuration sets from scenery folders into the simulator's global Autogen
 * configuration. The constructor chooses the list of config names for the FS version, loads symbol
 * definitions from propdefs, then loads each global set and keeps its serialized text.
 * ProcessSceneryFolder merges a scenery folder's sets into the matching global slots, and Changes
 * compares the current serialized text with what was loaded. SaveGlobalConfigurations writes each
 * non-null slot back as SPB or XML. The three lists are parallel and indexed by position in
 * configFiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlightToolkit.SimProp;
using EvviRex.FSUtils;

namespace EvviRex.AutogenConfigurationMerger
{
    public class SPBMerger
    {
        /// <summary>
        /// Slot i holds the merged set for configFiles[i], or null when neither the global folder
        /// nor any scenery supplied one.
        /// </summary>
        List<PropertySet> globalSets;
        /// <summary>
        /// Serialized text of each global set as loaded, or null, used only by Changes.
        /// </summary>
        List<string> origGlobalSets;
        List<string> configFiles;
        Symbols symbols;

        /// <summary>
        /// A slot that was null at load and was later filled by a scenery folder counts as changed,
        /// because its text differs from the stored null.
        /// </summary>
        public bool Changes
        {
            get
            {
                for (int i = 0; i < configFiles.Count; i++)
                {
                    if (globalSets[i] != null && globalSets[i].ToString() != origGlobalSets[i])
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public SPBMerger(string fsPath, FSVersion version)
        {
            FillConfigFiles(version);
            LoadSymbols(fsPath);
            InitGlobalConfigurations(fsPath);
        }

        /// <summary>
        /// For Prepar3Dv4 and v5 the legacy entry is added directly after AutogenDescriptions;
        /// ProcessSceneryFolder depends on this when it writes to slot i + 1.
        /// </summary>
        void FillConfigFiles(FSVersion version)
        {
            configFiles = new List<string>();
            configFiles.Add("Materials");
            configFiles.Add("RoofDescriptions");
            configFiles.Add("Extrusions");
            configFiles.Add("AutogenDescriptions");
            if (version == FSVersion.Prepar3Dv4 || version == FSVersion.Prepar3Dv5)
            {
                configFiles.Add("AutogenDescriptions_Legacy");
            }
            configFiles.Add("TerrainAutogenClassDescriptions");

        }

        /// <summary>
        /// An .spb file is used ahead of an .xml file of the same name. Without symbols, which
        /// happens when the propdefs folder is absent, every load returns null, so nothing is
        /// merged or saved.
        /// </summary>
        PropertySet LoadPropertySet(string folder, string configFile)
        {
            string spbPath = folder + @"\" + configFile + ".spb";
            string xmlPath = folder + @"\" + configFile + ".xml";

            if (symbols == null)
            {
                return null;
            }
            if (File.Exists(spbPath))
            {
                Logger.Instance.AddEntry(">> Found config: " + spbPath);

                return PropertySet.Load(symbols, spbPath);
            }
            else if (File.Exists(xmlPath))
            {
                Logger.Instance.AddEntry(">> Found config: " + xmlPath);

                return PropertySet.Load(symbols, xmlPath);
            }

            return null;
            
        }

        void InitGlobalConfigurations(string fsPath)
        {
            globalSets = new List<PropertySet>();
            origGlobalSets = new List<string>();

            for(int i = 0; i< configFiles.Count; i++)
            {
                var configFile = configFiles[i];
                globalSets.Add(LoadPropertySet(fsPath + @"\Autogen", configFile));
                    
                if (globalSets[i] != null)
                {
                    origGlobalSets.Add(globalSets[i].ToString());
                }
                else
                {
                    origGlobalSets.Add(null);
                }
            }
        }

        /// <summary>
        /// Null slots are skipped, so config files that were never found are not created.
        /// </summary>
        public void SaveGlobalConfigurations(string fsPath, bool saveAsXml = false)
        {
            for (int i = 0; i < configFiles.Count; i++)
            {
                var configFile = configFiles[i];
                var newSpbPath = fsPath + @"\Autogen\" + configFile + ".spb";
                var newXmlPath = fsPath + @"\Autogen\" + configFile + ".xml";
                if (globalSets[i] != null)
                {
                    // The log line names the .spb path even when saveAsXml is set.
                    Logger.Instance.AddEntry("Saving config: " + newSpbPath);

                    if (saveAsXml)
                    {
                        globalSets[i].Save(newXmlPath, Format.XML);
                    }
                    else
                    {
                        globalSets[i].Save(newSpbPath, Format.FSXBinary);
                    }
                    
                }
            }
        }

        void LoadSymbols(string fsPath)
        {
            var propDefsPath =  fsPath + @"\propdefs";
            if (Directory.Exists(propDefsPath))
            {
                symbols = Symbols.Load(propDefsPath);
            }
        }

        bool CheckContainsLegacy(string folder)
        {
            var spbPath = folder + @"\AutogenDescriptions_Legacy.spb";
            var xmlPath = folder + @"\AutogenDescriptions_Legacy.xml";
            return File.Exists(spbPath) || File.Exists(xmlPath);
        }
        
        /// <summary>
        /// Each config file is handled in its own try block, so a file that fails to load or merge
        /// is logged and the remaining files are still processed.
        /// </summary>
        public void ProcessSceneryFolder(string folder, FSVersion version)
        {
            var autogenFolder = folder + @"\autogen";
            if (Directory.Exists(autogenFolder))
            {
                // When the scenery has its own legacy file, that file is merged into the legacy
                // slot by the normal loop and AutogenDescriptions is not copied there.
                var containsLegacy = CheckContainsLegacy(autogenFolder);

                for (int i = 0; i < configFiles.Count; i++)
                {
                    var configFile = configFiles[i];
                    try
                    {
                        var sceneryItemSet = LoadPropertySet(autogenFolder, configFile);
                        if (sceneryItemSet != null)
                        {
                            // The first scenery set found for an empty slot becomes the global set
                            // itself; later ones are merged into it.
                            if (globalSets[i] == null)
                            {
                                globalSets[i] = sceneryItemSet;
                            }
                            else
                            {
                                MergeConfigurations(globalSets[i], sceneryItemSet);
                            }

                            if(version == FSVersion.Prepar3Dv4 || version == FSVersion.Prepar3Dv5)
                            {
                               // AutogenDescriptions also placed into AutogenDescriptions_Legacy
                               if (configFile == "AutogenDescriptions" && !containsLegacy)
                               {
                                   // The legacy slot gets its own copy of the scenery's set, so
                                   // later merges into one slot do not show up in the other.
                                   var legacyItemSet = LoadPropertySet(autogenFolder, configFile);
                                   // The legacy slot sits at i + 1 because of the order set in
                                   // FillConfigFiles.
                                   if (globalSets[i + 1] == null)
                                    {
                                        globalSets[i + 1] = legacyItemSet;
                                    }

                                      else
                                    {
                                        MergeConfigurations(globalSets[i + 1], legacyItemSet);
                                    }
                                    
                                }
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.AddEntry("Error! Failed to process file" + configFile + ". Trying to continue...");
                        Logger.Instance.AddEntry(e.Message);
                        Logger.Instance.AddEntry(e.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Child sets are matched by name: a child of mergeSet whose name exists in globalSet is
        /// merged into that child, otherwise it is added as a new child.
        /// </summary>
        void MergeConfigurations(PropertySet globalSet, PropertySet mergeSet)
        {

            foreach(PropertySet ps in mergeSet.ChildSets)
            {
                var globalSceneryPropertySet = globalSet.GetChildSet(ps.Name);
                if (globalSceneryPropertySet != null)
                {
                    globalSceneryPropertySet.Merge(ps);
                }
                else
                {
                    globalSet.AddChildSet(ps);
                }
            }
        }
    }
}
