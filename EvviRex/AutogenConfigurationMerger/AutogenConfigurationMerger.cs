/*
 * Runs the whole tool from its command-line arguments: an optional elevated install and simulator
 * registration, then merging of autogen configurations from every active scenery area. The
 * constructor does everything in order: parse arguments, check admin rights, install, find the
 * simulator folder, and register the launcher via add-on.xml or exe.xml. It then feeds each
 * scenery.cfg area and each add-on.xml scenery folder to an SPBMerger and an XMLMerger. Before
 * either saves, the Autogen folder is copied to a backup, which is rotated into numbered backups
 * when something changed and deleted otherwise.
 */
using EvviRex.FSUtils;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace EvviRex.AutogenConfigurationMerger
{
    public class AutogenConfigurationMerger
    {
        /// <summary>
        /// Set from arguments, replaced by the installer's choice, and updated from prepar3d.exe or
        /// fsx.exe in DetermineFSPath and GetSceneryCFG; it also selects the backup folder.
        /// </summary>
        private FSVersion fsVersion;
        private bool doInstall;
        private bool runSilent;
        /// <summary>
        /// Filled by CheckAdminRights and consulted only when INSTALL was given.
        /// </summary>
        private bool amAdmin = false;
        /// <summary>
        /// Simulator root; if it stays null, Directory.Exists returns false and nothing is merged.
        /// </summary>
        private string fsPath;
        /// <summary>
        /// From INSTALL_FOLDER or the installer; may be null in a run without INSTALL.
        /// </summary>
        private string installFolder;

        /// <summary>
        /// Arguments must be parsed before the admin check, and installation must finish before
        /// DetermineFSPath because the installer may change fsVersion.
        /// </summary>
        public AutogenConfigurationMerger(string[] args)
        {
            try
            {
                ProcessArguments(args);
                CheckAdminRights();

                if (doInstall)
                {
                    if (!amAdmin)
                    {
                        // The elevated copy receives the same arguments and repeats the whole run,
                        // so this instance must not merge as well.
                        RestartAsAdmin(args);
                        
                        // this is the non-admin instance, close and wait
                        return;
                    }
                    else
                    {
                        InstallExe();
                    }
                }

                DetermineFSPath();

                // only if we're in install mode and have FS version are we trying to install to exe.xml
                if (doInstall)
                {
                    // v4 and v5 register through add-on.xml. Every other value goes through
                    // exe.xml, including unknown when no prepar3d.exe version was recognised, and
                    // exe.xml is left alone if neither executable is in fsPath.
                    if (fsVersion == FSVersion.Prepar3Dv4 | fsVersion == FSVersion.Prepar3Dv5)
                    {
                        InstallAddOnXml();
                    }
                    else
                    {
                        InstallToExeXml();
                    }
                }

                Logger.Instance.AddEntry("FSPath: " + fsPath);
                if (Directory.Exists(fsPath))
                {
                    // Both mergers are fed every scenery area first and write only in the save
                    // calls after the backup.
                    SPBMerger spbMerger = new SPBMerger(fsPath, fsVersion);
                    XMLMerger xmlMerger = new XMLMerger(fsPath);

                    // GetSceneryCFG also rewrites fsVersion from the executable's version, so the
                    // add-on.xml check and the backup folder below use the detected value, while
                    // SPBMerger was constructed with the earlier one.
                    string scenerypath = GetSceneryCFG();
                    // A null result from GetSceneryCFG makes File.Exists false, which skips
                    // merging and backups.
                    if (File.Exists(scenerypath))
                    {
                        // process default scenery areas
                        foreach (SceneryItem item in new SceneryConfiguration(scenerypath, fsPath))
                        {
                            if (item.Active)
                            {
                                Logger.Instance.AddEntry("Processing scenery area: " + item.Path);
                                spbMerger.ProcessSceneryFolder(item.Path, fsVersion);
                                xmlMerger.ProcessSceneryFolder(item.Path);
                            }
                        }

                        // add additional scenery areas from addon.xml
                        if (fsVersion == FSVersion.Prepar3Dv3 | fsVersion == FSVersion.Prepar3Dv4 | fsVersion == FSVersion.Prepar3Dv5)
                        {
                            foreach (AddOnItem item in new AddOnXml(fsVersion, fsPath))
                            {
                                Logger.Instance.AddEntry("Processing from add-on.xml: " + item.SourceXML);
                                Logger.Instance.AddEntry("Processing scenery area: " + item.Path);
                                spbMerger.ProcessSceneryFolder(item.Path, fsVersion);
                                xmlMerger.ProcessSceneryFolder(item.Path);
                            }
                        }

                        // Stays false when neither merger reports changes, which leads to the
                        // fresh backup being discarded.
                        bool atLeastOneFileChanged = false;

                        // before saving, make backup
                        CreateBackup();

                        if (spbMerger.Changes)
                        {
                            spbMerger.SaveGlobalConfigurations(fsPath, false);
                            atLeastOneFileChanged = true;
                        }

                        if (xmlMerger.Changes)
                        {
                            xmlMerger.SaveGlobalConfiguration(fsPath);
                            atLeastOneFileChanged = true;
                        }

                        Logger.Instance.AddEntry("Done!");

                        if (atLeastOneFileChanged)
                        {
                            // Only a run that wrote files keeps its backup, as backup01.
                            KeepLastBackup();

                            // The restart prompt appears only in interactive runs without INSTALL.
                            if (!runSilent && !doInstall)
                            {
                                RestartForm restartForm = new RestartForm();
                                restartForm.ShowDialog();
                            }
                        }
                        else
                        {
                            // Nothing was written, so the copy made by CreateBackup is deleted.
                            RemoveLastBackup();
                        }
                    }
                }

                Logger.Instance.Close();
            }
            catch (Exception ex)
            {
                // Any exception in the run ends here, so the constructor always returns normally
                // after logging.
                Logger.Instance.AddEntry("Error! Stopping...");
                Logger.Instance.AddEntry(ex.Message);
                Logger.Instance.AddEntry(ex.StackTrace);
                Logger.Instance.Close();
            }
        }

        /// <summary>
        /// Under UAC, IsInRole(Administrator) is true only for an elevated process, so an
        /// administrator account running unelevated still goes through the restart.
        /// </summary>
        private void CheckAdminRights()
        {
            WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            amAdmin = pricipal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        
        /// <summary>
        /// Starts a new copy of this executable with the runas verb, which asks Windows for
        /// elevation, and does not wait for it to finish.
        /// </summary>
        private void RestartAsAdmin(string[] args)
        {
            Process proc = new Process();

            ProcessStartInfo procInfo = new ProcessStartInfo();
            procInfo.Verb = "runas";

            // Example: INSTALL_FOLDER and C:\My Tools\ become "INSTALL_FOLDER" "C:\My Tools\\"
            // with a trailing space, so the final backslash cannot escape the closing quote.
            foreach (string s in args)
            {
                // Each argument is quoted, so an INSTALL_FOLDER value that contains spaces stays
                // one argument. Backslashes before a quote or the closing quote are doubled.
                procInfo.Arguments = procInfo.Arguments + "\"" + Regex.Replace(Regex.Replace(s, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\" ";
            }

            procInfo.FileName = Application.ExecutablePath;
            proc.StartInfo = procInfo;
            proc.Start();
        }

        /// <summary>
        /// Runs the installer with the parsed version and folder, then copies back its FSVersion
        /// and InstallFolder, which the registration steps later use.
        /// </summary>
        private void InstallExe()
        {
            Logger.Instance.AddEntry($"Starting install of EXE for FS version {fsVersion}");

            Installer installer = new Installer();
            installer.FSVersion = fsVersion;
            installer.RunSilent = runSilent;

            if (installFolder != null && installFolder.Length > 0)
            {
                installer.InstallFolder = installFolder;
            }

            if (runSilent)
            {
                // In silent mode an empty folder falls back to the ProgramFiles environment path
                // plus SimAddonStudio.example\AutogenConfigurationMerger.
                if (installFolder == null || installFolder.Length == 0)
                {
                    installer.InstallFolder = Environment.GetEnvironmentVariable("ProgramFiles") + "\\SimAddonStudio.example\\AutogenConfigurationMerger";
                }

                Logger.Instance.AddEntry($"Running silent, install path: {installer.InstallFolder}");
            }

            installer.PerformInstall();
            fsVersion = installer.FSVersion;
            installFolder = installer.InstallFolder;

            Logger.Instance.AddEntry($"Installed ACM for {fsVersion} in {installFolder}");
        }
        
        /// <summary>
        /// Without a version argument, the current directory is used as fsPath and v4 or v5 is
        /// detected from prepar3d.exe's major version; any other major, or no prepar3d.exe, leaves
        /// fsVersion unknown. With a version argument, the path comes from FSSetting after
        /// auto-detection.
        /// </summary>
        private void DetermineFSPath()
        {
            if (fsVersion == FSVersion.unknown)
            {
                fsPath = Environment.CurrentDirectory;

                Logger.Instance.AddEntry($"No FS version specified, using current directory as FS path: {fsPath}");

                string prepar3dExe = fsPath + "\\prepar3d.exe";
                if (File.Exists(prepar3dExe))
                {
                    var version = FileVersionInfo.GetVersionInfo(prepar3dExe);

                    if (version.FileMajorPart == 4)
                    {
                        // P3Dv4
                        Logger.Instance.AddEntry("Prepar3D v4 found as version");
                        fsVersion = FSVersion.Prepar3Dv4;
                    }
                    else if (version.FileMajorPart == 5)
                    {
                        // P3Dv5
                        Logger.Instance.AddEntry("Prepar3D v5 found as version");
                        fsVersion = FSVersion.Prepar3Dv5;
                    }
                }
            }
            else
            {
                FSSetting fsSetting = new FSSetting();
                fsSetting.AutoDetectSettings();

                if (fsVersion == FSVersion.FSX)
                {
                    fsPath = fsSetting.FSXPath;
                }
                else if (fsVersion == FSVersion.FSX_SteamEdition)
                {
                    fsPath = fsSetting.FSXSEPath;
                }
                else if (fsVersion == FSVersion.Prepar3D)
                {
                    fsPath = fsSetting.P3DPath;
                }
                else if (fsVersion == FSVersion.Prepar3Dv2)
                {
                    fsPath = fsSetting.P3Dv2Path;
                }
                else if (fsVersion == FSVersion.Prepar3Dv3)
                {
                    fsPath = fsSetting.P3Dv3Path;
                }
                else if (fsVersion == FSVersion.Prepar3Dv4)
                {
                    fsPath = fsSetting.P3Dv4Path;
                }
                else if (fsVersion == FSVersion.Prepar3Dv5)
                {
                    fsPath = fsSetting.P3Dv5Path;
                }
            }
        }

        /// <summary>
        /// Matching ignores case and unknown arguments are ignored. A later version argument
        /// overrides an earlier one, e.g. install silent p3dv5 sets doInstall, runSilent and
        /// Prepar3Dv5.
        /// </summary>
        private void ProcessArguments(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];

                // This test stands apart from the chain below; an INSTALL argument then runs
                // through the chain without matching anything else.
                if (arg.ToUpper() == "INSTALL")
                {
                    doInstall = true;
                }
                if (arg.ToUpper() == "INSTALL_FOLDER")
                {
                    // Takes the next argument as the folder and skips it. INSTALL_FOLDER as the
                    // last argument throws IndexOutOfRangeException, which the constructor's catch
                    // logs.
                    installFolder = args[i + 1];
                    i++;
                }
                else if (arg.ToUpper() == "SILENT")
                {
                    runSilent = true;
                }
                else if (arg.ToUpper() == "FSX")
                {
                    fsVersion = FSVersion.FSX;
                }
                else if (arg.ToUpper() == "FSXSE")
                {
                    fsVersion = FSVersion.FSX_SteamEdition;
                }
                else if (arg.ToUpper() == "P3DV1")
                {
                    fsVersion = FSVersion.Prepar3D;
                }
                else if (arg.ToUpper() == "P3DV2")
                {
                    fsVersion = FSVersion.Prepar3Dv2;
                }
                else if (arg.ToUpper() == "P3DV3")
                {
                    fsVersion = FSVersion.Prepar3Dv3;
                }
                else if (arg.ToUpper() == "P3DV4")
                {
                    fsVersion = FSVersion.Prepar3Dv4;
                }
                else if (arg.ToUpper() == "P3DV5")
                {
                    fsVersion = FSVersion.Prepar3Dv5;
                }
            }
        }

        /// <summary>
        /// An existing exe.xml gets an entry only if none with this tool's name exists. A missing
        /// file is created holding just that entry, and a null path from GetEXEXML does nothing.
        /// </summary>
        private void InstallToExeXml()
        {
            Logger.Instance.AddEntry("Installing to exe.xml");

            string exeXmlPath = GetEXEXML();
            if (exeXmlPath != null)
            {
                if (File.Exists(exeXmlPath))
                {
                    ExeXml exeXml = new ExeXml(exeXmlPath);
                    exeXml.EnsureInstalled(installFolder);
                }
                else
                {
                    // there seems to be no exe.xml. Let's create one
                    ExeXml.CreateNew(exeXmlPath, installFolder);
                }
            }
        }

        /// <summary>
        /// Removes this tool's exe.xml entries and rewrites the file; with no file, or no simulator
        /// executable in fsPath, nothing changes.
        /// </summary>
        private void UninstallExeXml()
        {
            string exeXmlPath = GetEXEXML();
            if (exeXmlPath != null)
            {
                if (File.Exists(exeXmlPath))
                {
                    ExeXml exeXml = new ExeXml(exeXmlPath);
                    exeXml.RemoveApplication();
                }
            }
        }


        /// <summary>
        /// Clears any exe.xml entry before writing add-on.xml, so the tool ends up registered
        /// through add-on.xml only.
        /// </summary>
        private void InstallAddOnXml()
        {
            Logger.Instance.AddEntry("Installing to add-on.xml");

            UninstallExeXml();

            AddOnXml.InstallACMAddonXml(installFolder, fsVersion);
        }

        /// <summary>
        /// Replaces last_backup with a flat copy of the top-level files in fsPath\Autogen;
        /// subfolders are not copied. A missing Autogen folder throws into the constructor's catch
        /// before anything is saved.
        /// </summary>
        private void CreateBackup()
        {
            string backupFolder = AppDataFolder.GetAppDataFolder(fsVersion) + "\\last_backup";
            string autogenFolder = fsPath + "\\Autogen";

            if (Directory.Exists(backupFolder))
            {
                Directory.Delete(backupFolder, true);
            }

            Directory.CreateDirectory(backupFolder);

            string[] originalFiles = Directory.GetFiles(autogenFolder);
            foreach (var file in originalFiles)
            {
                File.Copy(file, Path.Combine(backupFolder, Path.GetFileName(file)));
            }
        }

        private void RemoveLastBackup()
        {
            // Deletes the backup that CreateBackup made earlier in this run.
            Directory.Delete(AppDataFolder.GetAppDataFolder(fsVersion) + "\\last_backup", true);
        }

        /// <summary>
        /// backup01 must be free before the move, because Directory.Move throws when the
        /// destination already exists.
        /// </summary>
        private void KeepLastBackup()
        {
            // rotate backups before we proceed
            RotateBackups();

            string lastBackupFolder = AppDataFolder.GetAppDataFolder(fsVersion) + "\\last_backup";
            string backupFolder1 = AppDataFolder.GetAppDataFolder(fsVersion) + "\\backup01";

            Directory.Move(lastBackupFolder, backupFolder1);
        }

        /*
         * Rotates backups, but never keeps more than 20
         */

        private void RotateBackups()
        {
            // backup20 is dropped first so backup19 can move into its place.
            string backupFolderTemp = AppDataFolder.GetAppDataFolder(fsVersion) + "\\backup20";

            if (Directory.Exists(backupFolderTemp))
            {
                Directory.Delete(backupFolderTemp, true);
            }

            // Counting down moves each folder into a slot already emptied: backup19 to backup20,
            // then backup18 to backup19, down to backup01 to backup02. Missing folders are
            // skipped, so gaps cause no error.
            for (int i = 19; i > 0; i--)
            {
                string folder1 = $"{AppDataFolder.GetAppDataFolder(fsVersion)}\\backup{i.ToString("00")}";
                string folder2 = $"{AppDataFolder.GetAppDataFolder(fsVersion)}\\backup{(i + 1).ToString("00")}";

                if (Directory.Exists(folder1))
                {
                    Directory.Move(folder1, folder2);
                }
            }
        }

        /// <summary>
        /// Returns the per-user roaming AppData exe.xml path for the simulator whose executable is
        /// in fsPath, or null when neither exists. prepar3d.exe is checked before fsx.exe, and
        /// unlike GetSceneryCFG this does not change fsVersion.
        /// </summary>
        private string GetEXEXML()
        {
            string prepar3dExe = fsPath + "\\prepar3d.exe";
            string fsxExe = fsPath + "\\fsx.exe";

            if (File.Exists(prepar3dExe))
            {
                var version = FileVersionInfo.GetVersionInfo(prepar3dExe);

                if (version.FileMajorPart == 2)
                {
                    // P3Dv2
                    string exexml = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Lockheed Martin\\Prepar3D v2\\exe.xml";
                    Logger.Instance.AddEntry("Exe.xml: " + exexml);
                    return exexml;
                }
                else if (version.FileMajorPart == 3)
                {
                    // P3Dv3
                    string exexml = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Lockheed Martin\\Prepar3D v3\\exe.xml";
                    Logger.Instance.AddEntry("Exe.xml: " + exexml);
                    return exexml;
                }
                else if (version.FileMajorPart == 4)
                {
                    // P3Dv4
                    string exexml = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Lockheed Martin\\Prepar3D v4\\exe.xml";
                    Logger.Instance.AddEntry("Exe.xml: " + exexml);
                    return exexml;
                }
                else if (version.FileMajorPart == 5)
                {
                    // P3Dv5
                    string exexml = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Lockheed Martin\\Prepar3D v5\\exe.xml";
                    Logger.Instance.AddEntry("Exe.xml: " + exexml);
                    return exexml;
                }
                else
                {
                    // any other version is treated as Prepar3D v1
                    string exexml = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Lockheed Martin\\Prepar3D\\exe.xml";
                    Logger.Instance.AddEntry("Exe.xml: " + exexml);
                    return exexml;
                }
            }
            else if (File.Exists(fsxExe))
            {
                var version = FileVersionInfo.GetVersionInfo(fsxExe);

                // Builds up to 62000 use the FSX folder. Above that the FSX-SE folder is used only
                // if it exists, so build 62001 with no FSX-SE folder still returns
                // ...\Microsoft\FSX\exe.xml.
                if (version.FileBuildPart <= 62000)
                {
                    string exexml = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\FSX\\exe.xml";
                    Logger.Instance.AddEntry("Exe.xml: " + exexml);
                    return exexml;
                }
                else
                {
                    Logger.Instance.AddEntry("FSVersion: FSX SE");
                    string exexmlFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\FSX-SE";

                    if (Directory.Exists(exexmlFolder))
                    {
                        string exexml = exexmlFolder + "\\exe.xml";
                        Logger.Instance.AddEntry("Exe.xml: " + exexml);
                        return exexml;
                    }
                    else
                    {
                        string exexml = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\FSX\\exe.xml";
                        Logger.Instance.AddEntry("Exe.xml: " + exexml);
                        return exexml;
                    }
                }
            }
            else
            {
                Logger.Instance.AddEntry("Exe.xml not found");
                return null;
            }
        }

        /// <summary>
        /// Returns the shared ProgramData scenery.cfg for the simulator found in fsPath and sets
        /// fsVersion to match, or returns null when neither executable exists.
        /// </summary>
        private string GetSceneryCFG()
        {
            string prepar3dExe = fsPath + "\\prepar3d.exe";
            string fsxExe = fsPath + "\\fsx.exe";

            if (File.Exists(prepar3dExe))
            {
                var version = FileVersionInfo.GetVersionInfo(prepar3dExe);

                if (version.FileMajorPart == 2)
                {
                    // P3Dv2
                    string sceneryCfg = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Lockheed Martin\\Prepar3D v2\\scenery.cfg";
                    fsVersion = FSVersion.Prepar3Dv2;
                    Logger.Instance.AddEntry("FSVersion: Prepar3D v2");
                    Logger.Instance.AddEntry("Scenery.cfg: " + sceneryCfg);
                    return sceneryCfg;
                }
                else if (version.FileMajorPart == 3)
                {
                    // P3Dv3
                    string sceneryCfg = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Lockheed Martin\\Prepar3D v3\\scenery.cfg";
                    fsVersion = FSVersion.Prepar3Dv3;
                    Logger.Instance.AddEntry("FSVersion: Prepar3D v3");
                    Logger.Instance.AddEntry("Scenery.cfg: " + sceneryCfg);
                    return sceneryCfg;
                }
                else if (version.FileMajorPart == 4)
                {
                    // P3Dv4
                    string sceneryCfg = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Lockheed Martin\\Prepar3D v4\\scenery.cfg";
                    fsVersion = FSVersion.Prepar3Dv4;
                    Logger.Instance.AddEntry("FSVersion: Prepar3D v4");
                    Logger.Instance.AddEntry("Scenery.cfg: " + sceneryCfg);
                    return sceneryCfg;
                }
                // Written as a new if, but every earlier branch returns, so it acts as part of the
                // same chain.
                if (version.FileMajorPart == 5)
                {
                    // P3Dv5
                    string sceneryCfg = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Lockheed Martin\\Prepar3D v5\\scenery.cfg";
                    fsVersion = FSVersion.Prepar3Dv5;
                    Logger.Instance.AddEntry("FSVersion: Prepar3D v5");
                    Logger.Instance.AddEntry("Scenery.cfg: " + sceneryCfg);
                    return sceneryCfg;
                }
                else
                {
                    // any other version is treated as Prepar3D v1
                    string sceneryCfg = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Lockheed Martin\\Prepar3D\\scenery.cfg";
                    fsVersion = FSVersion.Prepar3D;
                    Logger.Instance.AddEntry("FSVersion: Prepar3D");
                    Logger.Instance.AddEntry("Scenery.cfg: " + sceneryCfg);
                    return sceneryCfg;
                }
            }
            else if (File.Exists(fsxExe))
            {
                var version = FileVersionInfo.GetVersionInfo(fsxExe);

                // When the FSX-SE folder is missing, control falls through to the FSX scenery.cfg
                // path while fsVersion stays FSX_SteamEdition.
                if (version.FileBuildPart > 62000)
                {
                    fsVersion = FSVersion.FSX_SteamEdition;
                    Logger.Instance.AddEntry("FSVersion: FSX SE");
                    string sceneryCfgFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Microsoft\\FSX-SE";

                    if (Directory.Exists(sceneryCfgFolder))
                    {
                        string sceneryCfg = sceneryCfgFolder + "\\scenery.cfg";
                        Logger.Instance.AddEntry("Scenery.cfg: " + sceneryCfg);
                        return sceneryCfg;
                    }
                }
                else
                {
                    fsVersion = FSVersion.FSX;
                    Logger.Instance.AddEntry("FSVersion: FSX");
                }

                string fsxSceneryCfg = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Microsoft\\FSX\\scenery.cfg";
                Logger.Instance.AddEntry("Scenery.cfg: " + fsxSceneryCfg);
                return fsxSceneryCfg;
            }
            else
            {
                Logger.Instance.AddEntry("Scenery.cfg not found");
                return null;
            }
        }
    }
}
