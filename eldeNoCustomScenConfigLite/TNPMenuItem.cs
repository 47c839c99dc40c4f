/*
 * Image-based menu button with a tooltip carrying its description. While the mouse is over it, it
 * shows its hover image and a hand cursor, and it restores both when the mouse leaves.
 */
using MetroFramework.Components;
using System.Drawing;
using System.Windows.Forms;

namespace _eldeNo_CustomScenConfigLite
{
    class TNPMenuItem : PictureBox
    {
        Image imageHover, image;

        MetroToolTip tooltip;

        public TNPMenuItem(Image image, Image imageHover, string description)
        {
            this.image = image;
            this.imageHover = imageHover;
            Image = image;

            // The box takes the size of the normal image, and the hover image is drawn centered in
            // that same box.
            Size = image.Size;
            SizeMode = PictureBoxSizeMode.CenterImage;

            BackColor = System.Drawing.Color.Transparent;
            // The 20-pixel right margin spaces the icons in the menu's left-to-right flow.
            Margin = new System.Windows.Forms.Padding(0, 0, 20, 0);

            tooltip = new MetroToolTip();
            tooltip.SetToolTip(this, description);

            MouseEnter += TNPMenuItem_MouseEnter;
            MouseLeave += TNPMenuItem_MouseLeave;
        }

        private void TNPMenuItem_MouseLeave(object sender, System.EventArgs e)
        {
            Image = image;
            Cursor = Cursors.Default;
        }

        private void TNPMenuItem_MouseEnter(object sender, System.EventArgs e)
        {
            Image = imageHover;
            Cursor = Cursors.Hand;
        }

    }
}
