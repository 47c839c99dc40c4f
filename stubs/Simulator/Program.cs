// Stand-in for a simulator executable (prepar3d.exe or fsx.exe); it is not a simulator. Its file
// version says which simulator it stands for. Started, it records its folder in the registry as
// the simulator's installer would, then shows a window until it is closed; with /register it only
// records the folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        string exe = Application.ExecutablePath;
        var version = FileVersionInfo.GetVersionInfo(exe);
        string key = Path.GetFileNameWithoutExtension(exe).ToLower() == "fsx"
            ? "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Microsoft Games\\Flight Simulator\\10.0"
            : "HKEY_LOCAL_MACHINE\\SOFTWARE\\LockheedMartin\\Prepar3D" + (version.FileMajorPart > 1 ? " v" + version.FileMajorPart : "");
        Registry.SetValue(key, "SetupPath", Path.GetDirectoryName(exe));

        if (args.Length == 0 || args[0] != "/register")
            Application.Run(new Form { Text = "Simulator stand-in " + version.FileVersion });
    }
}
