using System.Drawing;
using System.Windows.Forms;

namespace _eldeNo_CustomScenConfigLite
{
    /// <summary>
    /// Bar across the bottom of its parent with a message label and a close mark; hidden until a
    /// message is set.
    /// </summary>
    class TNPMessagePanel : Panel
    {
        protected internal Label label;
        protected internal Label close;

        public TNPMessagePanel()
        {
            Dock = DockStyle.Bottom;
            Height = 30;
            Visible = false;

            label = new Label();
            label.Dock = DockStyle.Fill;
            label.ForeColor = Color.White;
            label.TextAlign = ContentAlignment.MiddleLeft;
            label.Cursor = Cursors.Hand;

            close = new Label();
            close.Dock = DockStyle.Right;
            close.Width = 30;
            close.Text = "X";
            close.ForeColor = Color.White;
            close.TextAlign = ContentAlignment.MiddleCenter;
            close.Cursor = Cursors.Hand;

            Controls.Add(label);
            Controls.Add(close);
        }
    }
}
