/*
 * Builds the main window. It loads the first XML file from the scripts folder into a single
 * Scenery tab, reads optional facebook and website links from that file, and adds a heading, the
 * error panel and the icon menu. The error panel is shared with the menu, so load errors and
 * simulator warnings appear in the same strip. addMenu has to run after the heading text and both
 * links are set, because the menu copies them when it is built. A ten-second timer then polls for
 * the fsx and prepar3d processes and disables the tab control and menu while either one runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using MetroFramework.Components;
using MetroFramework.Controls;
using MetroFramework.Forms;
using MetroFramework;
using _eldeNo_CustomScenConfigLite.Properties;

namespace _eldeNo_CustomScenConfigLite
{
    public class Main : MetroForm
    {
        /// <summary>
        /// Paths of every .xml file in scripts, relative to the working directory; only the first
        /// entry is ever loaded.
        /// </summary>
        List<string> xmlPaths;
        List<Scenery> sceneries;
        TNPErrorPanel errorPanel;
        MetroTabControl tabControl;
        TNPMenu menu;

        /// <summary>
        /// Static so that dialogs such as TNPMailer can take the theme and style manager of this
        /// window; it is assigned in this constructor.
        /// </summary>
        public static MetroStyleManager styleManager;

        Timer timer = new Timer();

        public System.Windows.Forms.Label heading;

        /// <summary>
        /// Link targets taken from the scenery XML; each is null when its element or href attribute
        /// is absent, and the menu then leaves that icon out.
        /// </summary>
        string website, facebook;

        private IContainer components = null;

        public Main()
        {
            InitializeComponent();

            // Program has already checked that this folder exists and holds at least one XML file
            // before it builds this form.
            xmlPaths = Directory.GetFiles("scripts\\", "*.xml").ToList();

            styleManager = new MetroStyleManager();
            styleManager.Owner = this;
            styleManager.Style = MetroColorStyle.Blue;

            this.StyleManager = styleManager;

            tabControl = new MetroTabControl();
            tabControl.Dock = DockStyle.Fill;
            tabControl.ItemSize = new Size(0, 15);
            tabControl.Style = MetroColorStyle.Silver;

            Controls.Add(tabControl);

            errorPanel = new TNPErrorPanel();
            Controls.Add(errorPanel);

            sceneries = new List<Scenery>();

            XDocument tempXmlDoc = new XDocument();

            // Any failure while loading or parsing ends in the catch and leaves sceneries empty;
            // this includes a document without a title element, because Scenery reads it with
            // First.
            try
            {
                tempXmlDoc = XDocument.Load(xmlPaths.First());
                Scenery sc = new Scenery(tempXmlDoc);
                tabControl.TabPages.Add(sc);
                sceneries.Add(sc);
                XElement fb = tempXmlDoc.Descendants("facebook").FirstOrDefault();
                facebook = fb != null && fb.Attribute("href") != null ? fb.Attribute("href").Value : null;

                XElement wb = tempXmlDoc.Descendants("website").FirstOrDefault();
                website = wb != null && wb.Attribute("href") != null ? wb.Attribute("href").Value : null;

            }
            catch (Exception e)
            {
                // Passing the exception makes the panel label clickable, which opens a report of
                // the collected error messages.
                errorPanel.setMessage("The scenery configuration could not be loaded.", e.Message, e);
            }

            heading = new Label();
            heading.AutoSize = true;
            heading.BackColor = System.Drawing.Color.Transparent;
            heading.ForeColor = Color.White;
            heading.Font = new System.Drawing.Font("Segoe UI", 25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            heading.Location = new Point(10, 35);
            // When loading failed, sceneries is empty, so First throws and the heading falls back
            // to an empty string.
            try
            {
                heading.Text = sceneries.First().Name;
            }
            catch (Exception)
            {
                heading.Text = "";
            }

            Controls.Add(heading);

            addMenu();

            styleManager.Theme = MetroThemeStyle.Dark;

            // Polls every 10 000 ms, so a simulator started after launch is detected within about
            // ten seconds.
            timer.Interval = 10000;
            timer.Tick += timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// On every tick while a simulator runs, the message is set again and both controls stay
        /// disabled; if both processes run, the fsx message wins. The controls are enabled again on
        /// the first tick that finds neither process.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            Process[] fsxProcess = Process.GetProcessesByName("fsx");
            Process[] p3dProcess = Process.GetProcessesByName("prepar3d");
            if(fsxProcess.Length != 0)
            {
                errorPanel.setMessage("FSX is running! Controls have been temporarily disabled until you close the simulator.");
                tabControl.Enabled = false;
                menu.Enabled = false;
            }
            else if (p3dProcess.Length != 0)
            {
                errorPanel.setMessage("Prepar3D is running! Controls have been temporarily disabled until you close the simulator.");
                tabControl.Enabled = false;
                menu.Enabled = false;
            }
            else
            {
                // Runs on the UI thread, so controls are changed directly. The error panel is hidden
                // only when the simulator message was shown, so a load error stays.
                if(tabControl.Enabled == false)
                {
                    if (errorPanel.Visible == true) errorPanel.Visible = false;
                    menu.Enabled = true;
                    tabControl.Enabled = true;
                }
            }
        }

        private void addMenu()
        {
            menu = new TNPMenu(errorPanel, heading.Text, facebook, website);
            // Right-aligns the menu inside the form. For example, with a 920-pixel-wide form the
            // menu starts at x = 920 - 260 - 12 = 648.
            menu.Location = new Point(this.Width - Configuration.TABPAGE_RIGHT_WIDTH - 12, 35);
            Controls.Add(menu);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a fixed 920x600 client area with no maximise or resize. The 75-pixel top padding
        /// leaves room above the tab control for the heading and the menu, which sit at y = 35.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Main));
            this.SuspendLayout();
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(920, 600);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Main";
            this.Padding = new System.Windows.Forms.Padding(0, 75, 0, 0);
            this.Resizable = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Style = MetroFramework.MetroColorStyle.Orange;
            this.ResumeLayout(false);

        }
    }
}
