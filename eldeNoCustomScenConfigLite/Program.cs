/*
 * Application entry point that runs startup checks in order and opens the main form only if all of
 * them pass. A second copy of this process exits silently. A missing scripts folder, or one
 * without XML files, shows an error. A running fsx or prepar3d process shows a warning. Each
 * refusal shows a modal TNPMessageBox first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace _eldeNo_CustomScenConfigLite
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Process[] fsxProcess = Process.GetProcessesByName("fsx");
            Process[] p3dProcess = Process.GetProcessesByName("prepar3d");
            // Matching by process name also counts this instance, so more than one match means
            // another copy is already running.
            string thisprocessname = Process.GetCurrentProcess().ProcessName;

            if (Process.GetProcesses().Count(p => p.ProcessName == thisprocessname) > 1)
            {
                return;
            }
            else if (!Directory.Exists("scripts\\") || Directory.GetFiles("scripts\\", "*.xml").Count() < 1)
            {
                TNPMessageBox tmsg = new TNPMessageBox("Necessary files could not be found. Program has to be launched within the Scenery main folder!" + Environment.NewLine + "Startup aborted...", "Error");
                tmsg.ShowDialog();
                // Main returns after this branch either way, so the main form is never built.
                Application.Exit();
            }
            else if (fsxProcess.Length != 0)
            {
                TNPMessageBox tmsg = new TNPMessageBox("FSX is running! Please close the flight simulator first.", "Error");
                tmsg.ShowDialog();
                Application.Exit();
            }
            else if (p3dProcess.Length != 0)
            {
                TNPMessageBox tmsg = new TNPMessageBox("Prepar3D is running! Please close the flight simulator first.", "Error");
                tmsg.ShowDialog();
                Application.Exit();
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Main Startup = new Main();

                if (Startup != null && !Startup.IsDisposed)
                {
                    Application.Run(Startup);
                }
            }
        }
    }
}
