/*
 * Exercises the scenery configurator's forms and controls with no user: each test instance lays
 * out a fresh temporary scenery folder and makes it the current directory, and Dispose restores
 * the old directory and deletes the folder. Tests write a scenery script and build Scenery or Main
 * from it. They then fire protected event methods and read private fields through reflection.
 * Modal dialogs are inspected and closed from a timer while the call that opened them is blocked.
 * Two tests start real processes under mono.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using _eldeNo_CustomScenConfigLite;
using Xunit;

/// <summary>
/// Drives the configurator's own classes, as Main joins them, in a scenery folder made here.
/// </summary>
public class ConfiguratorTests : IDisposable
{
    static readonly string output = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// A new GUID in "N" form (32 hex digits, no dashes) per instance, so each test works in a
    /// folder of its own.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "scenery-" + Guid.NewGuid().ToString("N"));
    readonly string previous = Environment.CurrentDirectory;

    /// <summary>
    /// The files are empty because only their names matter: a.bgl and b.bgl start switched on,
    /// while c.bgl exists only as c.bgl.off, so Active("c.bgl") stays false until the Static option
    /// turns it on.
    /// </summary>
    public ConfiguratorTests()
    {
        Directory.CreateDirectory(Path.Combine(folder, "scripts"));
        Directory.CreateDirectory(Path.Combine(folder, "scenery"));
        // doc.txt goes to the folder root to match the script's doc path; every other name goes
        // under scenery/.
        foreach (string file in new[] { "a.bgl", "b.bgl", "c.bgl.off", "doc.txt" })
            File.WriteAllText(Path.Combine(folder, file.EndsWith(".txt") ? file : "scenery/" + file), "");
        // The relative target "scripts" resolves against the link's own directory, so the link
        // leads to folder/scripts.
        symlink("scripts", Path.Combine(folder, "scripts\\"));
        // Set last, so the relative paths the tests and Active use point into this folder.
        Environment.CurrentDirectory = folder;
    }

    // The program reads "scripts\\", which Mono cannot map, so the folder gets a link of that name.
    [System.Runtime.InteropServices.DllImport("libc")]
    static extern int symlink(string target, string link);

    [System.Runtime.InteropServices.DllImport("libc")]
    static extern int unlink(string path);

    public void Dispose()
    {
        Environment.CurrentDirectory = previous;
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// One "Buildings" group with two options: Terminal, on by default, switches a.bgl and b.bgl
    /// and has a description; Static, off by default, switches c.bgl. The website href is a path no
    /// browser can open, which the menu test relies on.
    /// </summary>
    static string Script(int groups)
    {
        var script = new XElement("scenery", new XElement("title", "Test Airfield"), new XElement("doc", new XAttribute("path", "doc.txt")),
            new XElement("website", new XAttribute("href", "/no/browser")),
            new XElement("Optiongroup", new XAttribute("text", "Buildings"),
                new XElement("option", new XAttribute("text", "Terminal"), new XAttribute("default", "on"), new XAttribute("description", "The terminal."),
                    new XElement("file", new XAttribute("path", "scenery/a.bgl")), new XElement("file", new XAttribute("path", "scenery/b.bgl"))),
                new XElement("option", new XAttribute("text", "Static"), new XAttribute("default", "off"),
                    new XElement("file", new XAttribute("path", "scenery/c.bgl")))));
        // Counting from 1 makes groups the total: Script(1) gives Buildings alone, while Script(6)
        // adds "Group 1" to "Group 5".
        for (int i = 1; i < groups; i++)
            script.Add(new XElement("Optiongroup", new XAttribute("text", "Group " + i)));
        return script.ToString();
    }

    /// <summary>
    /// The On... method is virtual, so invoking it through reflection runs the control's own
    /// override, and handlers fire synchronously as if the user had clicked or hovered.
    /// </summary>
    static void Raise(Control control, string method)
    {
        typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
    }

    /// <summary>
    /// These flags find only fields declared on owner's runtime type, not private fields of its
    /// base classes; a wrong name makes GetValue throw on null.
    /// </summary>
    static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>
    /// Runs action, which opens a modal dialog, and hands the dialog to inspect before closing it.
    /// </summary>
    static void WithDialog(Action action, Action<Form> inspect)
    {
        Form seen = null;
        // A WinForms timer ticks on the message loop, and the dialog's modal loop keeps pumping
        // while action is blocked, so ticks still run.
        var timer = new Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            // Only forms shown with ShowDialog report Modal, so a Main form that was never shown
            // is skipped.
            seen = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal);
            if (seen != null)
            {
                timer.Stop();
                inspect(seen);
                // Closing ends the modal loop, letting action return; the assert below fails if no
                // dialog was ever found.
                seen.Close();
            }
        };
        timer.Start();
        action();
        timer.Dispose();
        Assert.NotNull(seen);
    }

    /// <summary>
    /// A file counts as on only when its exact .bgl name exists under the current directory.
    /// </summary>
    static bool Active(string file)
    {
        return File.Exists("scenery/" + file);
    }

    [Fact]
    public void SceneryBuildsItsGroupsAndSwitchesFiles()
    {
        // Six groups are written, but only five group boxes are built and the error panel names
        // that limit.
        File.WriteAllText("scripts/scenery.xml", Script(6));
        var scenery = new Scenery(XDocument.Load("scripts/scenery.xml"));
        Assert.Equal("Test Airfield", scenery.Name);
        var groups = scenery.panelLeft.Controls.OfType<TNPGroupBox>().ToList();
        Assert.Equal(new[] { "Buildings", "Group 1", "Group 2", "Group 3", "Group 4" }, groups.Select(x => x.Text));
        Assert.Contains("five OptionGroups", scenery.errorPanel.label.Text);

        var options = groups[0].Controls[0].Controls.OfType<TNPCheckBox>().ToList();
        Assert.Equal(new[] { true, false }, options.Select(x => x.Checked));

        Raise(options[0], "OnClick");
        Raise(options[1], "OnClick");
        Assert.False(Active("a.bgl") || Active("b.bgl"));
        Assert.True(Active("c.bgl"));
        Raise(options[0], "OnClick");
        Assert.True(Active("a.bgl") && Active("b.bgl"));

        // Terminal is off again, so reset has two changes to undo, on disk and in the check boxes.
        Raise(options[0], "OnClick");
        scenery.resetToDefaults();
        Assert.True(Active("a.bgl") && Active("b.bgl") && !Active("c.bgl"));
        Assert.Equal(new[] { true, false }, options.Select(x => x.Checked));
    }

    [Fact]
    public void HoverTextsShowInTheDescriptionBox()
    {
        File.WriteAllText("scripts/scenery.xml", Script(1));
        var scenery = new Scenery(XDocument.Load("scripts/scenery.xml"));
        var description = scenery.panelRight.Controls.OfType<TNPDescription>().Single();
        // Group box, its inner container, then Terminal, whose description attribute becomes the
        // box text.
        Raise(scenery.panelLeft.Controls[0].Controls[0].Controls[0], "OnMouseEnter");
        Assert.Equal("The terminal.", description.Text);
        Raise(scenery.panelRight.Controls.OfType<TNPDocumentation>().Single(), "OnMouseEnter");
        Assert.StartsWith("Click to open the documentation", description.Text);
        Raise(scenery.panelRight.Controls.OfType<MetroFramework.Controls.MetroButton>().Last(), "OnMouseEnter");
        Assert.Equal("Reset the scenery settings to default.", description.Text);
    }

    [Fact]
    public void DocumentationThatCannotOpenShowsAMessage()
    {
        var errorPanel = new TNPErrorPanel();
        Raise(new TNPDocumentation("missing/manual.pdf", new TNPDescription(), errorPanel), "OnClick");
        Assert.Equal("Could not start the default PDF program!", errorPanel.label.Text);
    }

    [Fact]
    public void MainShowsTheSceneryAndTheLinkMenu()
    {
        File.WriteAllText("scripts/scenery.xml", Script(1));
        using (var main = new Main())
        {
            Assert.Equal("Test Airfield", main.heading.Text);
            var menu = main.Controls.OfType<TNPMenu>().Single();
            var items = menu.Controls.OfType<TNPMenuItem>().ToList();
            Assert.Equal(2, items.Count);

            // About opens with ShowDialog, so it is checked through WithDialog.
            WithDialog(() => Raise(items[0], "OnClick"), about =>
            {
                Assert.Equal("About", about.Text);
                Assert.Equal(5, ((TNPMessageBox)about).panel.Controls.OfType<TNPMenuItemLabel>().Count());
            });

            // The second item tries the script's "/no/browser" href; the failure shows on Main's
            // error panel.
            Raise(items[1], "OnClick");
            Assert.Equal("Could not start your default browser.", main.Controls.OfType<TNPErrorPanel>().Single().label.Text);
        }
    }

    [Fact]
    public void LoadErrorIsReportedAndCleared()
    {
        File.WriteAllText("scripts/scenery.xml", "<scenery />");
        using (var main = new Main())
        {
            var errorPanel = main.Controls.OfType<TNPErrorPanel>().Single();
            Assert.Equal("The scenery configuration could not be loaded. Click for details.", errorPanel.label.Text);
            var messages = Field<System.Collections.Generic.List<string>>(errorPanel, "messages");
            string expected = messages.Single();

            // The dialog's text box holds the queued message, and closing it empties the list.
            WithDialog(() => Raise(errorPanel.label, "OnClick"), report =>
                Assert.Contains(expected, report.Controls.OfType<MetroFramework.Controls.MetroTextBox>().Single().Text));
            Assert.Empty(messages);

            errorPanel.setMessage("Again.", "details", new Exception());
            Raise(errorPanel.close, "OnClick");
            Assert.Empty(messages);
        }
    }

    [Fact]
    public void RunningSimulatorDisablesTheWindow()
    {
        File.WriteAllText("scripts/scenery.xml", Script(1));
        // The stand-in simulator, run by a copy of mono named as the simulator's process.
        string host = Path.Combine(folder, "prepar3d");
        // The copy runs under the host's file name, which is the simulator's process name; its
        // argument is the simulator executable built in output/sim4.
        File.Copy("/usr/bin/mono", host);
        var start = new ProcessStartInfo(host, "\"" + Path.Combine(output, "sim4", "prepar3d.exe") + "\"") { UseShellExecute = false, WorkingDirectory = folder };
        // Keeps the registry value the started program writes for its folder inside this test's
        // folder.
        start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(folder, "registry");
        using (var main = new Main())
        using (var simulator = Process.Start(start))
        {
            var tick = typeof(Main).GetMethod("timer_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
            tick.Invoke(main, new object[] { null, EventArgs.Empty });
            Assert.False(Field<TabControl>(main, "tabControl").Enabled || Field<Control>(main, "menu").Enabled);
            Assert.StartsWith("Prepar3D is running!", main.Controls.OfType<TNPErrorPanel>().Single().label.Text);

            // Waiting for exit after Kill makes sure the next tick no longer finds the process.
            simulator.Kill();
            simulator.WaitForExit();
            tick.Invoke(main, new object[] { null, EventArgs.Empty });
            Assert.True(Field<TabControl>(main, "tabControl").Enabled && Field<Control>(main, "menu").Enabled);
        }
    }

    [Fact]
    public void ProgramWithoutScriptShowsItsMessageOnly()
    {
        // The link goes first, then the real directory, so the program finds no scripts folder
        // under either name.
        unlink(Path.Combine(folder, "scripts\\"));
        Directory.Delete("scripts", true);
        var info = new ProcessStartInfo("mono", "\"" + Path.Combine(output, "eldeNoCustomScenConfigLite.exe") + "\"") { UseShellExecute = false, WorkingDirectory = folder };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (var program = Process.Start(info))
        {
            // The program must still be running after three seconds, showing its message instead
            // of exiting.
            Assert.False(program.WaitForExit(3000));
            program.Kill();
        }
    }
}
