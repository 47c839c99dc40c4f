/*
 * A fixed 380x30 row for the About box: a small image followed by white text, laid out left to
 * right in a flow panel that fills the row.
 */
using System.Drawing;
using System.Windows.Forms;

namespace _eldeNo_CustomScenConfigLite
{
    class TNPMenuItemLabel : Panel
    {
        Label label;
        PictureBox box;
        FlowLayoutPanel panel;

        public TNPMenuItemLabel(Image image, string text)
        {
            Size = new Size(380, 30);

            panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.LeftToRight;
            panel.Dock = DockStyle.Fill;

            box = new PictureBox();
            box.SizeMode = PictureBoxSizeMode.CenterImage;
            box.Image = image;
            // The picture box takes the image's own size, so it needs a non-null image.
            box.Width = box.Image.Width;
            box.Height = box.Image.Height;
            box.BorderStyle = BorderStyle.None;
            box.BackColor = System.Drawing.Color.Transparent;
            
            label = new Label();
            // Pixel units keep the text 14 pixels high whatever the display scaling.
            label.Font = new System.Drawing.Font("Segoe UI", 14f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            label.ForeColor = Color.White;
            label.AutoSize = true;
            label.Text = text;

            panel.Controls.Add(box);
            panel.Controls.Add(label);

            Controls.Add(panel);
        }
        
    }
}
