/*
 * Returns the tool's data folder under roaming AppData, creating
 * SimAddonStudio.example\AutogenConfigurationMerger and, when a simulator version is given, a
 * subfolder named after that enum value, e.g. ...\AutogenConfigurationMerger\Prepar3Dv4.
 */
using EvviRex.FSUtils;
using System;
using System.IO;

namespace EvviRex.AutogenConfigurationMerger
{
    public static class AppDataFolder
    {
        public static string GetAppDataFolder(FSVersion fsVersion = FSVersion.unknown)
        {
            string localAppData = (Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)) + "\\SimAddonStudio.example";

            if (!Directory.Exists(localAppData))
            {
                Directory.CreateDirectory(localAppData);
            }

            localAppData = localAppData + "\\AutogenConfigurationMerger";

            if (!Directory.Exists(localAppData))
            {
                Directory.CreateDirectory(localAppData);
            }

            // With the default unknown no version folder is added, and the shared parent folder is
            // returned.
            if (fsVersion != FSVersion.unknown)
            {
                localAppData = localAppData + "\\" + fsVersion.ToString();

                if (!Directory.Exists(localAppData))
                {
                    Directory.CreateDirectory(localAppData);
                }

                return localAppData;
            }
            else
            {
                return localAppData;
            }
        }
    }
}
