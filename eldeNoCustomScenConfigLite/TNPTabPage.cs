using System.Drawing;
using System.Windows.Forms;

namespace _eldeNo_CustomScenConfigLite
{
    /// <summary>
    /// Tab with the option groups on the left, a right column of Configuration.TABPAGE_RIGHT_WIDTH
    /// and its own error panel at the bottom.
    /// </summary>
    class TNPTabPage : TabPage
    {
        protected internal FlowLayoutPanel panelLeft;
        protected internal FlowLayoutPanel panelRight;
        protected internal TNPErrorPanel errorPanel;

        public TNPTabPage()
        {
            BackColor = Color.FromArgb(17, 17, 17);
            ForeColor = Color.White;

            panelLeft = new FlowLayoutPanel();
            panelLeft.Dock = DockStyle.Fill;
            panelLeft.FlowDirection = FlowDirection.TopDown;
            panelLeft.WrapContents = false;
            panelLeft.AutoScroll = true;

            panelRight = new FlowLayoutPanel();
            panelRight.Dock = DockStyle.Right;
            panelRight.Width = Configuration.TABPAGE_RIGHT_WIDTH + 12;
            panelRight.FlowDirection = FlowDirection.TopDown;

            errorPanel = new TNPErrorPanel();

            // Docking runs from the last control added, so the fill panel goes first.
            Controls.Add(panelLeft);
            Controls.Add(panelRight);
            Controls.Add(errorPanel);
        }
    }
}
