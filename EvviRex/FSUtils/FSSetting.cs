/*
 * Exposes the simulator install folders, the preferred simulator version and the ModelDef.xml path
 * as properties that read from and write to one FSSettings store held in m_settings. Every setter
 * writes the value and then calls Save, so each assignment is persisted at once, whether it comes
 * from a property grid or from AutoDetectSettings. AutoDetectSettings fills in only the entries
 * whose current path is not found on disk, taking values from FSRegistry. GetFSFolder turns an
 * FSVersion into the matching stored folder. The attributes on each property control how a
 * PropertyGrid shows and edits it.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace EvviRex.FSUtils
{
    public class FSSetting    
    {
        public FSSetting()
        {
            m_settings = new FSSettings();
        }

        /// <summary>
        /// Compares version against each case in turn and returns the stored folder for the first
        /// match; the value comes straight from the store and is not checked against the disk here.
        /// </summary>
        public string GetFSFolder(FSVersion version)
        {
            if (version == FSVersion.FS2004)
            {
                return FS2004Path;
            }

            if (version == FSVersion.FSX)
            {
                return FSXPath;
            }

            if (version == FSVersion.Prepar3D)
            {
                return P3DPath;
            }

            if (version == FSVersion.Prepar3Dv2)
            {
                return P3Dv2Path;
            }

            if (version == FSVersion.Prepar3Dv3)
            {
                return P3Dv3Path;
            }

            if (version == FSVersion.Prepar3Dv4)
            {
                return P3Dv4Path;
            }

            // Any FSVersion value not matched above yields String.Empty rather than null, so
            // callers test for an empty string.
            return String.Empty;
        }

        /// <summary>
        /// Each setting is replaced only when its stored path is not found on disk and FSRegistry
        /// reports a non-null value, so an existing valid path is kept. File.Exists and
        /// Directory.Exists return false for null or empty paths, so unset entries are filled too.
        /// Every assignment goes through a property setter that saves the store, so one call can
        /// save several times.
        /// </summary>
        public void AutoDetectSettings()
        {
            //auto-detect modeldef
            if (!File.Exists(ModelDefPath))
            {
                // The SDK sources are tried in a fixed order and only the first non-null one is
                // used: FSX SDK, then P3D v2, v4 and v5. Example: with both an FSX and a P3D v4
                // SDK registered, the FSX-based path is stored even if no modeldef.xml exists
                // there, because the built path is not checked.
                if (FSRegistry.FSXSDKPath != null)
                {
                    ModelDefPath = FSRegistry.FSXSDKPath + "\\environment kit\\modeling sdk\\bin\\modeldef.xml";
                } 
                else if (FSRegistry.P3Dv2SDKPath != null) 
                {
                    ModelDefPath = FSRegistry.P3Dv2SDKPath + "\\modeling sdk\\bin\\modeldef.xml";
                }
                else if (FSRegistry.P3Dv4SDKPath != null)
                {
                    // The v4 and v5 branches append a different relative suffix than the FSX and
                    // v2 branches.
                    ModelDefPath = FSRegistry.P3Dv4SDKPath + "\\modeling\\3ds max\\bin\\modeldef.xml";
                }
                else if (FSRegistry.P3Dv5SDKPath != null)
                {
                    ModelDefPath = FSRegistry.P3Dv5SDKPath + "\\modeling\\3ds max\\bin\\modeldef.xml";
                }
            }

            //auto-detect FSX
            if (!Directory.Exists(FSXPath) && FSRegistry.FSXPath != null)
            {
                // The same check-then-copy rule repeats for each simulator below; the order of
                // these blocks does not matter because each one touches only its own setting.
                FSXPath = FSRegistry.FSXPath;
            }

            //auto-detect FSXSE
            if (!Directory.Exists(FSXSEPath) && FSRegistry.FSXSEPath != null)
            {
                FSXSEPath = FSRegistry.FSXSEPath;
            }

            //auto-detect P3D
            if (!Directory.Exists(P3DPath) && FSRegistry.P3DPath != null)
            {
                P3DPath = FSRegistry.P3DPath;
            }

            //auto-detect P3Dv2
            if (!Directory.Exists(P3Dv2Path) && FSRegistry.P3Dv2Path != null)
            {
                P3Dv2Path = FSRegistry.P3Dv2Path;
            }

            //auto-detect P3Dv3
            if (!Directory.Exists(P3Dv3Path) && FSRegistry.P3Dv3Path != null)
            {
                P3Dv3Path = FSRegistry.P3Dv3Path;
            }

            //auto-detect P3Dv4
            if (!Directory.Exists(P3Dv4Path) && FSRegistry.P3Dv4Path != null)
            {
                P3Dv4Path = FSRegistry.P3Dv4Path;
            }

            //auto-detect P3Dv5
            if (!Directory.Exists(P3Dv5Path) && FSRegistry.P3Dv5Path != null)
            {
                P3Dv5Path = FSRegistry.P3Dv5Path;
            }

            //auto-detect FS2004
            if (!Directory.Exists(FS2004Path) && FSRegistry.FS2004Path != null)
            {
                FS2004Path = FSRegistry.FS2004Path;
            }
        }

        #region Properties

        /// <summary>
        /// Editor attributes let the property grid offer a folder picker for the path.
        /// </summary>
        [Description("The folder where FS2004 is installed"),
        Category("FS"),
        Browsable(true),
        Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FS2004Path
        {
            // Reads from the store on every access; this class caches nothing.
            get { return m_settings.FS2004Path; }
            set
            {
                m_settings.FS2004Path = value;
                // Save runs after every single assignment, so setting several properties in a row
                // persists the store once per property.
                m_settings.Save();
            }
        }

        [Description("The folder where FSX is installed"),
        Category("FS"),
        Browsable(true),
        Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FSXPath
        {
            get { return m_settings.FSXPath; }
            set
            {
                m_settings.FSXPath = value;
                m_settings.Save();
            }
        }

        /// <summary>
        /// Browsable(false) hides this path from the property grid, so it is set from code, for
        /// example by AutoDetectSettings, rather than by the user in the grid.
        /// </summary>
        [Description("The folder where FSX Steam Edition is installed"),
        Category("FS"),
        Browsable(false),
        Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FSXSEPath
        {
            get { return m_settings.FSXSEPath; }
            set
            {
                m_settings.FSXSEPath = value;
                m_settings.Save();
            }
        }

        [Description("The folder where P3D v2 is installed"),
        Category("FS"),
        Browsable(true),
        Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string P3Dv2Path
        {
            get { return m_settings.P3Dv2Path; }
            set
            {
                m_settings.P3Dv2Path = value;
                m_settings.Save();
            }
        }

        [Description("The folder where P3D v3 is installed"),
        Category("FS"),
        Browsable(true),
        Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string P3Dv3Path
        {
            get { return m_settings.P3Dv3Path; }
            set
            {
                m_settings.P3Dv3Path = value;
                m_settings.Save();
            }
        }

        [Description("The folder where P3D v4 is installed"),
        Category("FS"),
        Browsable(true),
        Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string P3Dv4Path
        {
            get { return m_settings.P3Dv4Path; }
            set
            {
                m_settings.P3Dv4Path = value;
                m_settings.Save();
            }
        }

        [Description("The folder where P3D v5 is installed"),
        Category("FS"),
        Browsable(true),
        Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string P3Dv5Path
        {
            get { return m_settings.P3Dv5Path; }
            set
            {
                m_settings.P3Dv5Path = value;
                m_settings.Save();
            }
        }

        [Description("The folder where P3D v1 is installed"),
        Category("FS"),
        Browsable(true),
        Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string P3DPath
        {
            get { return m_settings.P3DPath; }
            set
            {
                m_settings.P3DPath = value;
                m_settings.Save();
            }
        }

        /// <summary>
        /// Has no Editor attribute, so the grid uses its default editor for the FSVersion type.
        /// </summary>
        [Description("Define which version of FS is the prime target"),
        Category("FS"),
        Browsable(true)]
        public FSVersion PreferredFSVersion
        {
            get { return m_settings.PreferredFSVersion; }
            set
            {
                m_settings.PreferredFSVersion = value;
                m_settings.Save();
            }
        }

        /// <summary>
        /// Uses FileNameEditor instead of FolderNameEditor because this setting names a single
        /// file; AutoDetectSettings likewise checks it with File.Exists rather than
        /// Directory.Exists.
        /// </summary>
        [Description("The path to the FSX ModelDef.xml file"),
        Category("FS"),
        Browsable(true),
        Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string ModelDefPath
        {
            get { return m_settings.ModelDefPath; }
            set
            {
                m_settings.ModelDefPath = value;
                m_settings.Save();
            }
        }
        #endregion
        /// <summary>
        /// The one backing store shared by every property; it is created in the constructor and
        /// never replaced.
        /// </summary>
        private FSSettings m_settings;
    }
}
