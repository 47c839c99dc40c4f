using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;

namespace _eldeNo_CustomScenConfigLite
{
    /// <summary>
    /// One Optiongroup of the script, captioned by its text, with a checkbox for each option.
    /// </summary>
    class TNPGroupBox : GroupBox
    {
        List<TNPCheckBox> options;

        public TNPGroupBox(XElement optionGroup, TNPDescription descriptionBox, TNPErrorPanel errorPanel)
        {
            Text = optionGroup.Attribute("text") != null ? optionGroup.Attribute("text").Value : "";
            MinimumSize = new Size(Configuration.HOME_GROUPINGPANEL_WIDTH, 0);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.TopDown;
            panel.Location = new Point(6, 18);
            panel.AutoSize = true;
            Controls.Add(panel);

            options = new List<TNPCheckBox>();
            foreach (XElement option in optionGroup.Elements("option"))
            {
                TNPCheckBox checkBox = new TNPCheckBox(option, descriptionBox, errorPanel);
                options.Add(checkBox);
                panel.Controls.Add(checkBox);
            }
        }

        public void resetToDefaults()
        {
            foreach (TNPCheckBox option in options) option.resetToDefaults();
        }
    }
}
