/*
 * Dark-themed modal message form used for startup errors and the About box. By default it shows
 * the message in a read-only text box at the top, with a Close button at the bottom. Layout
 * methods can resize it for longer text, turn it into an OK/Cancel dialog, or hide the text box
 * and show the flow panel for the caller to fill. The fields are public so callers can add rows to
 * the panel after construction.
 */
using MetroFramework.Controls;
using MetroFramework.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace _eldeNo_CustomScenConfigLite
{
    class TNPMessageBox : MetroForm
    {
        public MetroTextBox textBox;
        public FlowLayoutPanel panel;
        /// <summary>
        /// ok is only placed on the form by setDialogLayout; its click sets DialogResult to OK.
        /// </summary>
        public MetroButton ok;
        public MetroButton close;

        public TNPMessageBox(string message, string title)
        {
            ClientSize = new Size(300, 250);
            Text = title;
            Theme = MetroFramework.MetroThemeStyle.Dark;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TNPMessageBox";
            Resizable = false;
            SizeGripStyle = SizeGripStyle.Hide;

            panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.TopDown;
            panel.BackColor = Color.Transparent;
            // Stays hidden until setAboutLayout shows it in place of the text box.
            panel.Visible = false;
            panel.Dock = DockStyle.Fill;

            textBox = new MetroTextBox();
            textBox.Theme = Theme;
            textBox.Text = message;
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.Height = 100;
            textBox.Dock = DockStyle.Top;

            close = new MetroButton();
            close.Text = "Close";
            close.Theme = Theme;
            close.Dock = DockStyle.Bottom;
            close.Click += close_Click;

            ok = new MetroButton();
            ok.Text = "OK";
            ok.Theme = Theme;
            ok.Dock = DockStyle.Bottom;
            ok.Click += ok_Click;

            Controls.Add(close);
            Controls.Add(textBox);
            Controls.Add(panel);
            
        }

        private void ok_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes a form that was shown with ShowDialog.
            DialogResult = DialogResult.OK;
        }

        public void appendText(List<string> texts)
        {
            // Each text goes on its own line after any existing content.
            foreach(string text in texts) textBox.AppendText(text + System.Environment.NewLine);
        }

        public void setLargeLayout()
        {
            ClientSize = new Size(700, 600);
            textBox.Height = 450;
            textBox.ScrollBars = ScrollBars.Vertical;
        }

        public void setDialogLayout()
        {
            ClientSize = new Size(400, 400);
            textBox.Height = 270;
            // Puts the caret at the start with nothing highlighted.
            textBox.Select(0, 0);

            // This local two-column table is separate from the panel field, which stays hidden.
            TableLayoutPanel panel = new TableLayoutPanel();
            panel.BackColor = System.Drawing.Color.Transparent;

            panel.ColumnCount = 2;
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            panel.Width = 400;
            panel.Height = 30;
            panel.Dock = DockStyle.Bottom;

            ok.Width = 100;
            ok.Dock = DockStyle.Right;
            close.Width = 100;
            close.Dock = DockStyle.Left;
            close.Text = "Cancel";

            // close moves from the form into the table: OK goes in the left cell and the renamed
            // Cancel button in the right.
            Controls.Remove(close);

            panel.Controls.Add(ok, 0, 0);
            panel.Controls.Add(close, 1, 0);

            Controls.Add(panel);
            textBox.ScrollBars = ScrollBars.None;
        }

        public void setMediumLayout()
        {
            ClientSize = new Size(450, 450);
            textBox.Height = 330;                     
            textBox.ScrollBars = ScrollBars.Vertical;            
        }

        public void setAboutLayout()
        {
            // Starts the client area at zero height with AutoSize on, and swaps the text box for
            // the flow panel that the caller fills with rows.
            ClientSize = new Size(450, 0);
            AutoSize = true;
            panel.Visible = true;
            textBox.Visible = false;
            
        }

        private void close_Click(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
