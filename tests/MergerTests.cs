/*
 * Runs the built merger under mono as a separate process on a copy of output/SimulatorData, with
 * HOME, the registry and the working directory pointed into a per-instance root. Simulator(n) adds
 * the version-n simulator executable and writes the scenery and add-on cfg files into the shared
 * program data folder. Results are read back from the merged Materials.spb, default.xml, the log
 * and the backup folders under home's config folder. Dispose removes root and the program data
 * folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using FlightToolkit.SimProp;
using Xunit;

/// <summary>
/// Starts the built merger as its own process on a simulator folder laid out from the stand-in.
/// </summary>
public class MergerTests : IDisposable
{
    static readonly string output = AppDomain.CurrentDomain.BaseDirectory;
    readonly string root = Path.Combine(Path.GetTempPath(), "merger-" + Guid.NewGuid().ToString("N"));
    readonly string sim, home;
    /// <summary>
    /// Lies outside root, so Dispose deletes it separately, and only when Simulator ran.
    /// </summary>
    string simulatorData;

    public MergerTests()
    {
        sim = Path.Combine(root, "sim");
        home = Path.Combine(root, "home");
        foreach (string file in Directory.GetFiles(Path.Combine(output, "SimulatorData"), "*", SearchOption.AllDirectories))
        {
            // The substring keeps its leading separator, so
            // output/SimulatorData/Autogen/Materials.xml becomes sim/Autogen/Materials.xml.
            string target = sim + file.Substring(Path.Combine(output, "SimulatorData").Length);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        Directory.CreateDirectory(home);
    }

    public void Dispose()
    {
        Directory.Delete(root, true);
        if (simulatorData != null)
            Directory.Delete(simulatorData, true);
    }

    void Simulator(int version)
    {
        File.Copy(Path.Combine(output, "sim" + version, "prepar3d.exe"), Path.Combine(sim, "prepar3d.exe"));
        simulatorData = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lockheed Martin", "Prepar3D v" + version)).FullName;
        // Overwrite is allowed because this shared folder can remain from an earlier run.
        File.Copy(Path.Combine(sim, "scenery.cfg"), Path.Combine(simulatorData, "scenery.cfg"), true);
        // The relative add-on path becomes absolute under sim.
        File.WriteAllText(Path.Combine(simulatorData, "add-ons.cfg"), File.ReadAllText(Path.Combine(sim, "add-ons.cfg")).Replace("PATH=addon", "PATH=" + Path.Combine(sim, "addon")));
    }

    Process Start(string exe, string arguments)
    {
        var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, WorkingDirectory = sim };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        info.EnvironmentVariables["HOME"] = home;
        info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
        // Without XDG_CONFIG_HOME the config base falls back to HOME/.config, where Data looks.
        info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
        return Process.Start(info);
    }

    int Run(string arguments)
    {
        using (var process = Start(Path.Combine(output, "AutogenConfigurationMerger.exe"), arguments))
        {
            // The assert fails if the run takes longer than 60 seconds.
            Assert.True(process.WaitForExit(60000));
            return process.ExitCode;
        }
    }

    string Data(string path)
    {
        return Path.Combine(home, ".config", "SimAddonStudio.example", "AutogenConfigurationMerger", path);
    }

    string Materials()
    {
        // Decodes the spb with the definitions in sim/propdefs, so its contents can be checked as
        // text.
        return PropertySet.Load(Symbols.Load(Path.Combine(sim, "propdefs")), Path.Combine(sim, "Autogen", "Materials.spb")).ToString();
    }

    [Fact]
    public void MergesActiveAreasAndAddOnsAndKeepsBackups()
    {
        Simulator(4);
        Directory.CreateDirectory(Data("Prepar3Dv4/backup01"));
        // A backup01 that exists before the run.
        File.WriteAllText(Data("Prepar3Dv4/backup01/older.xml"), "");

        Assert.Equal(0, Run("SILENT"));
        string materials = Materials();
        Assert.Contains("Brick", materials);
        Assert.Contains("Area1Stone", materials);
        Assert.Contains("AddOnGlass", materials);
        Assert.DoesNotContain("Area2Wood", materials);
        Assert.Contains("Area1Hangars", File.ReadAllText(Path.Combine(sim, "Autogen", "default.xml")));
        Assert.Contains("Processing from add-on.xml", File.ReadAllText(Data("AutogenConfigurationMerger.log")));
        // The new backup01 holds the Materials.xml from before the merge, and the older backup
        // moved up to backup02.
        Assert.Equal(File.ReadAllText(Path.Combine(output, "SimulatorData", "Autogen", "Materials.xml")), File.ReadAllText(Data("Prepar3Dv4/backup01/Materials.xml")));
        Assert.True(File.Exists(Data("Prepar3Dv4/backup02/older.xml")));

        DateTime saved = File.GetLastWriteTimeUtc(Path.Combine(sim, "Autogen", "Materials.spb"));
        // A second run with nothing changed leaves the spb untouched and makes no new backup.
        Assert.Equal(0, Run("SILENT"));
        Assert.Equal(materials, Materials());
        Assert.Equal(saved, File.GetLastWriteTimeUtc(Path.Combine(sim, "Autogen", "Materials.spb")));
        Assert.False(Directory.Exists(Data("Prepar3Dv4/last_backup")));
        Assert.False(Directory.Exists(Data("Prepar3Dv4/backup03")));
    }

    [Fact]
    public void InteractiveRunThatChangedFilesAsksForARestart()
    {
        Simulator(4);
        using (var process = Start(Path.Combine(output, "AutogenConfigurationMerger.exe"), ""))
        {
            // Polls up to 300 × 100 ms = 30 s for "Done!" in the log.
            for (int i = 0; i < 300 && !(File.Exists(Data("AutogenConfigurationMerger.log")) && File.ReadAllText(Data("AutogenConfigurationMerger.log")).Contains("Done!")); i++)
                Thread.Sleep(100);
            // Having finished, the interactive run is still open three seconds later, then is
            // killed.
            Assert.False(process.WaitForExit(3000));
            process.Kill();
        }
        Assert.True(Directory.Exists(Data("Prepar3Dv4/backup01")));
    }

    [Fact]
    public void InstallsForPrepar3Dv4InAddOnXml()
    {
        Simulator(4);
        // With /register the simulator executable records its folder in the registry and exits
        // without a window.
        using (var register = Start(Path.Combine(sim, "prepar3d.exe"), "/register"))
            register.WaitForExit();
        string install = Path.Combine(root, "install");

        // Without a version argument the install exits with 1.
        Assert.Equal(1, Run("INSTALL SILENT"));
        Assert.Equal(0, Run("INSTALL SILENT P3DV4 INSTALL_FOLDER " + install));
        Assert.True(File.Exists(Path.Combine(install, "AutogenConfigurationMerger.exe")));
        Assert.Contains(install, File.ReadAllText(Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "elvitro.org", "autogenconfigurationmerger", "values.xml")));
        // add-on.xml joins install and the file name with a backslash.
        Assert.Contains(install + "\\AutogenConfigurationMerger.exe", File.ReadAllText(Path.Combine(home, "Prepar3D v4 Add-ons", "AutogenConfigurationMerger", "add-on.xml")));
    }

    [Fact]
    public void InstallsForPrepar3Dv3InExeXmlOnce()
    {
        Simulator(3);
        using (var register = Start(Path.Combine(sim, "prepar3d.exe"), "/register"))
            register.WaitForExit();
        string exeXml = Path.Combine(Directory.CreateDirectory(Path.Combine(home, ".config", "Lockheed Martin", "Prepar3D v3")).FullName, "exe.xml");

        // The folder name holds a non-ASCII letter.
        string install = Path.Combine(root, "installé");

        Assert.Equal(0, Run("INSTALL SILENT P3DV3 INSTALL_FOLDER " + install));
        // Installing twice still leaves one Launch.Addon entry with that path.
        Assert.Equal(0, Run("INSTALL SILENT P3DV3 INSTALL_FOLDER " + install));
        Assert.Equal(install + "\\AutogenConfigurationMerger.exe", System.Xml.Linq.XDocument.Load(exeXml).Root.Elements("Launch.Addon").Single().Element("Path").Value);
    }
}
