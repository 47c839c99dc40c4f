/*
 * A row of icon buttons at the top right of the main window. The About icon is always shown; the
 * Facebook and Website icons appear only when a link was found. Clicking a link icon hands the URL
 * to the shell, and any failure is reported through the shared error panel. The About icon builds
 * a TNPMessageBox in its about layout and fills its panel with five icon-and-text rows, including
 * the product version and the scenery name as licensee.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace _eldeNo_CustomScenConfigLite
{
    class TNPMenu : FlowLayoutPanel
    {
        TNPErrorPanel errorPanel;

        /// <summary>
        /// scenery is the heading text, shown after "Licensed to" in the About box.
        /// </summary>
        private string scenery, facebook, website;

        public TNPMenu(TNPErrorPanel errorPanel, string scenery, string facebook, string website)
        {
            Width = Configuration.TABPAGE_RIGHT_WIDTH;
            Height = 36;
            this.errorPanel = errorPanel;
            this.scenery = scenery;
            this.facebook = facebook;
            this.website = website;

            BackColor = System.Drawing.Color.Transparent;         

            FlowDirection = FlowDirection.LeftToRight;
            WrapContents = true;

            TNPMenuItem info = new TNPMenuItem(Properties.Resources.info, Properties.Resources.info_hover, "About");
            Controls.Add(info);
            info.Click += info_Click;

            TNPMenuItem fb = new TNPMenuItem(Properties.Resources.social, Properties.Resources.social_hover, "Facebook");
            // The icon is built and its handler attached either way, but it only shows when the
            // link is non-empty.
            if(facebook != null && facebook != "") Controls.Add(fb);
            fb.Click += fb_Click;

            TNPMenuItem wb = new TNPMenuItem(Properties.Resources.website, Properties.Resources.website_hover, "Website");
            if(website != null && website != "") Controls.Add(wb);
            wb.Click += wb_Click;

        }

        private void wb_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Opens the URL through the shell's default handler; any exception becomes a plain
                // error-panel message.
                Process.Start(website);
            }
            catch {
                errorPanel.setMessage("Could not start your default browser.");
            }
        }

        private void fb_Click(object sender, System.EventArgs e)
        {
            try
            {
                Process.Start(facebook);
            }
            catch {
                errorPanel.setMessage("Could not start your default browser.");
            }
        }

        private void info_Click(object sender, System.EventArgs e)
        {
            TNPMessageBox infoBox = new TNPMessageBox("", "About");
            infoBox.setAboutLayout();

            int imagesNo = 3;

            TNPMenuItemLabel productName = new TNPMenuItemLabel(Properties.Resources.arrow, "eldeNo - Scenery Configurator Lite v" + ProductVersion);
            infoBox.panel.Controls.Add(productName);
            TNPMenuItemLabel licensedTo = new TNPMenuItemLabel(Properties.Resources.arrow, "Licensed to " + scenery);
            infoBox.panel.Controls.Add(licensedTo);

            TNPMenuItemLabel iconsBy = new TNPMenuItemLabel(Properties.Resources.arrow, "Icons made by Freepik from flaticon.com");
            infoBox.panel.Controls.Add(iconsBy);

            TNPMenuItemLabel noComercial = new TNPMenuItemLabel(Properties.Resources.arrow, "For non commercial use only!");
            infoBox.panel.Controls.Add(noComercial);
            TNPMenuItemLabel copyright = new TNPMenuItemLabel(Properties.Resources.arrow, "© 2016 eldeNo Scenery Design");
            infoBox.panel.Controls.Add(copyright);

            // Adds imagesNo row heights to the dialog. For example, with 30-pixel rows and a
            // 6-pixel vertical margin, that is 3 × 36 = 108 pixels.
            infoBox.Height += imagesNo * (productName.Height + productName.Margin.Vertical);

            // using disposes the dialog once ShowDialog returns, because a form shown modally is
            // not disposed when it closes.
            using (infoBox)
            {
                infoBox.ShowDialog();
            }
        }


    }
}
