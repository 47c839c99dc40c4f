/*
 * Installs the running executable into a per-user folder and records that folder and the running
 * version under one HKCU registry key. PerformInstall first reads that key: if a copy already
 * exists there at the same or a newer version, it stops, otherwise it reuses the recorded folder.
 * If the FS version or the folder is still missing, it asks the user through InstallForm, or exits
 * with code 1 when RunSilent is set. It then copies the executable before writing the registry.
 */
using System;
using Microsoft.Win32;
using EvviRex.FSUtils;
using System.Windows.Forms;
using System.IO;

namespace EvviRex.AutogenConfigurationMerger
{
    public class Installer
    {
        public FSVersion FSVersion { get; set; }
        public string InstallFolder { get; set; }
        
        public bool RunSilent { get; set; }

        /// <summary>
        /// Calls that leave the process use exit code 1, so a caller can tell a cancelled or
        /// impossible install from a finished one.
        /// </summary>
        public void PerformInstall()
        {
            if (AlreadyInstalled())
            {
                Version installedVersion = new Version(GetInstalledVersion());
                Version runningVersion = new Version(Application.ProductVersion);
                // An older installed copy is overwritten in its recorded folder, replacing any
                // folder the caller set.
                InstallFolder = GetInstallationFolder();
                if (installedVersion >= runningVersion)
                {
                    Logger.Instance.AddEntry("Newer version already installed, stopping install");
                    return;
                }
            }

            if (FSVersion == FSVersion.unknown || InstallFolder == null)
            {
                if (RunSilent)
                {
                    Logger.Instance.AddEntry("FS version unknown and silent install, so stopping");
                    System.Environment.Exit(1);
                }

                // When the folder is already known, the form is told not to offer a folder choice,
                // so only the FS version is asked for.
                var installForm = new InstallForm(FSVersion);
                if (InstallFolder != null)
                {
                    installForm.InstallFolder = InstallFolder;
                    installForm.ChooseFolder = false;
                }
                var result = installForm.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    InstallFolder = installForm.InstallFolder;
                    FSVersion = installForm.FSVersion;
                }
                else
                {
                    MessageBox.Show("AutogenConfigurationMerger installation has been cancelled. The scenery you are installing might be dependant on this tool, please consider to reinstall.", "Installation cancelled", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    Logger.Instance.AddEntry("User closed install form, cancelling");
                    System.Environment.Exit(1);
                }
            }


            // The copy runs before the registry update, so if File.Copy throws, the key is not
            // updated to the new version.
            CopyExe(InstallFolder);
            UpdateRegistry(InstallFolder);
        }

        /// <summary>
        /// Writes the two values that AlreadyInstalled, GetInstallationFolder and
        /// GetInstalledVersion read on the next run. The key is opened writable and created if
        /// absent.
        /// </summary>
        private void UpdateRegistry(string installFolder)
        {
            RegistryKey regkey = Registry.CurrentUser.OpenSubKey("Software\\ElviTro.org\\AutogenConfigurationMerger", true);
            if (regkey == null)
            {
                regkey = Registry.CurrentUser.CreateSubKey("Software\\ElviTro.org\\AutogenConfigurationMerger");
            }
            using (regkey)
            {
                regkey.SetValue("InstallFolder", installFolder);
                regkey.SetValue("Version", Application.ProductVersion);
            }

        }

        private void CopyExe(string installFolder)
        {
            var sourceExe = Application.ExecutablePath;
            // The installed file keeps the same file name as the running executable, which is the
            // name AlreadyInstalled looks for.
            var destinationExe = Path.Combine(installFolder, Path.GetFileName(Application.ExecutablePath));
            if (!Directory.Exists(installFolder))
            {
                Directory.CreateDirectory(installFolder);
            }
            // Overwrite is enabled so an older installed copy is replaced.
            File.Copy(sourceExe, destinationExe, true);
        }

        /// <summary>
        /// True only when the key exists, holds InstallFolder, and both that folder and an
        /// executable of the running name exist inside it. A deleted executable makes this false,
        /// so the run proceeds as a fresh install.
        /// </summary>
        private bool AlreadyInstalled()
        {
            using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey("Software\\ElviTro.org\\AutogenConfigurationMerger"))
            {
                if (regkey != null)
                {
                    var installFolder =  (string)regkey.GetValue("InstallFolder");
                    if (installFolder != null)
                    {
                        var exePath = Path.Combine(installFolder, Path.GetFileName(Application.ExecutablePath));
                        if (Directory.Exists(installFolder) && File.Exists(exePath))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private string GetInstallationFolder()
        {
            using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey("Software\\ElviTro.org\\AutogenConfigurationMerger"))
            {
                    return (string)regkey.GetValue("InstallFolder");
            }
        }

        private string GetInstalledVersion()
        {
            using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey("Software\\ElviTro.org\\AutogenConfigurationMerger"))
            {
                return (string)regkey.GetValue("Version");
            }
        }
    }
}
