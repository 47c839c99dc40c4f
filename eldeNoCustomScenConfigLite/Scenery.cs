/*
 * A tab page that builds one scenery's configuration screen from its XML document. The constructor
 * reads the title, then adds an optional panorama and an optional thumbnail. It adds one
 * TNPGroupBox per Optiongroup element to the left panel. The right panel gets the thumbnail and
 * the description box, followed by the documentation buttons and a reset button. The description
 * box is passed to groups and documentation buttons so that all hover text lands in one place, and
 * a reset fans out to every group.
 */
using System;
using System.Collections.Generic;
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
    class Scenery : TNPTabPage
    {
        List<TNPGroupBox> optionGroups;
        TNPPictureBox pictureBox;

        TNPPanoramaBox panoramaBox;

        TNPDescription descriptionBox;

        MetroButton reset;

        public Scenery(XDocument XmlSceneryDoc)
        {

            this.XmlSceneryDoc = XmlSceneryDoc;
            // First throws when no title element exists; Main catches that and shows a load error.
            Name = XmlSceneryDoc.Descendants("title").First().Value;

            optionGroups = new List<TNPGroupBox>();
            pictureBox = new TNPPictureBox();
            descriptionBox = new TNPDescription();

            // Order matters: descriptionBox must exist before addOptionGroups hands it on. The
            // picture and description boxes are also added to panelRight ahead of the
            // documentation and reset buttons.
            addPanoramaBox();
            addThumbnail();
            addOptionGroups();

            panelRight.Controls.Add(pictureBox);
            panelRight.Controls.Add(descriptionBox);

            addDocumentation();
            addResetButton();
        }

        public string Name { get; set; }
        public string ICAO { get; set; }
        public XDocument XmlSceneryDoc { get; set; }

        private void addPanoramaBox()
        {
            XElement logo = XmlSceneryDoc.Descendants("logo").FirstOrDefault();
            if (logo != null)
            {
                // The path is used as written, relative to the working directory; if no file
                // exists there, the panorama is skipped.
                string panoramaPath = logo.Attribute("path").Value;
                if (File.Exists(panoramaPath))
                {
                    // The file-backed Bitmap is copied and then disposed, so the image file is not
                    // kept locked while the copy stays in the panorama box.
                    using (var sourceImage = new Bitmap(panoramaPath))
                    {
                        Image im = new Bitmap(sourceImage);
                        panoramaBox = new TNPPanoramaBox();
                        panoramaBox.setImage(im);
                        Controls.Add(panoramaBox);
                    }
                }
            }

        }

        private void addThumbnail()
        {
            XElement thumbnail = XmlSceneryDoc.Descendants("thumbnail").FirstOrDefault();
            if (thumbnail != null)
            {
                string thumbnailPath = thumbnail.Attribute("path").Value;
                if (File.Exists(thumbnailPath))
                {
                    using (var sourceImage = new Bitmap(thumbnailPath))
                    {
                        // Uses the same copy-then-dispose step as the panorama, so the thumbnail
                        // file is not held open.
                        Image im = new Bitmap(sourceImage);

                        pictureBox.setImage(im);
                    }
                }
            }
        }


        private void addOptionGroups()
        {
            // Descendants finds Optiongroup elements at any depth, in document order, with a
            // case-sensitive name match.
            foreach (XElement xel in XmlSceneryDoc.Descendants("Optiongroup"))
            {
                TNPGroupBox tmpGroup = new TNPGroupBox(xel, descriptionBox, errorPanel);
                optionGroups.Add(tmpGroup);
            }

            // Lite limit: beyond five groups, the entries from index 5 on are dropped, so the
            // first five remain.
            if (optionGroups.Count > 5)
            {
                optionGroups.RemoveRange(5, optionGroups.Count - 5);
                errorPanel.setMessage("You can not define more than five OptionGroups in the LITE version of the Scenery Configurator.");
            }

            // Only the kept groups are added; dropped groups were still constructed from their
            // XML.
            foreach (TNPGroupBox group in optionGroups) panelLeft.Controls.Add(group);
        }

        private void addDocumentation()
        {
            // docs is null when no doc element exists and otherwise holds every doc element. Each
            // doc whose path names an existing file gets its own button. A missing path attribute
            // maps to an empty path, which File.Exists rejects.
            IEnumerable<XElement> docs = XmlSceneryDoc.Descendants("doc").FirstOrDefault() != null ? XmlSceneryDoc.Descendants("doc") : null;
            if (docs != null)
            {
                foreach (XElement doc in docs)
                {
                    string path = doc.Attribute("path") != null ? doc.Attribute("path").Value : "";

                    if (File.Exists(path))
                    {
                        TNPDocumentation docu = new TNPDocumentation(path, descriptionBox, errorPanel);
                        panelRight.Controls.Add(docu);
                    }
                }
            }
        }

        private void addResetButton()
        {
            reset = new MetroButton();
            reset.Text = "Reset Scenery to Default";
            reset.Click += reset_Click;
            reset.MouseEnter += reset_MouseEnter;

            // Matches the right-column width used by the description and documentation controls.
            reset.Width = Configuration.TABPAGE_RIGHT_WIDTH;
            panelRight.Controls.Add(reset);
        }

        private void reset_MouseEnter(object sender, EventArgs e)
        {
            descriptionBox.setDescription("Reset the scenery settings to default.");
        }

        private void reset_Click(object sender, EventArgs e)
        {
            resetToDefaults();            
        }

        public void resetToDefaults()
        {
            // The button click and outside callers share this path; each group resets its own
            // options.
            foreach (TNPGroupBox group in optionGroups) group.resetToDefaults();
        }
    }
}
