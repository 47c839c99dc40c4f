/*
 * A checkbox for one option element that mirrors whether that option's files are active. Its
 * initial tick comes from whether the first listed file exists. A click activates or deactivates
 * every file to match the new state, and a reset applies the XML default to both the tick and the
 * files. Hovering shows the option's description in the shared description box.
 */
using MetroFramework.Controls;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System;

namespace _eldeNo_CustomScenConfigLite
{
    class TNPCheckBox : MetroCheckBox
    {
        String description, thumbnailPath;
        Boolean defaultValue;
        List<TNPFile> files;
        TNPDescription descriptionBox;
        TNPErrorPanel errorPanel;

        public TNPCheckBox(XElement option, TNPDescription descriptionBox, TNPErrorPanel errorPanel)
        {
            Text = option.Attribute("text").Value;
            AutoSize = true;
            this.descriptionBox = descriptionBox;
            this.errorPanel = errorPanel;

            description = option.Attribute("description") != null ? option.Attribute("description").Value : "";
            thumbnailPath = option.Attribute("thumbnail") != null ? option.Attribute("thumbnail").Value : "";

            // Only the exact, case-sensitive value "on" makes the default true; any other value
            // leaves it false.
            String isDefault = option.Attribute("default").Value;
            if (isDefault.Equals("on")) defaultValue = true;

            files = new List<TNPFile>();
            // Collects file elements at any depth under the option, in document order.
            foreach (XElement file in option.Descendants("file")) files.Add(new TNPFile(file));

            Click += TNPCheckBox_Click;
            MouseEnter += TNPCheckBox_MouseEnter;
            checkState();
        }

        private void TNPCheckBox_MouseEnter(object sender, EventArgs e)
        {
            descriptionBox.setDescription(description);
        }

        private void checkState()
        {
            // The first file alone stands for the state of the whole option.
            if (files.First().Exists()) Checked = true; else Checked = false;
        }

        private void TNPCheckBox_Click(object sender, EventArgs e)
        {
            // CheckBox toggles before raising Click, so Checked already holds the new state here.
            if (Checked)
            {
                foreach (TNPFile file in files) file.activateFile();
            }
            else
            {
                foreach (TNPFile file in files) file.deactivateFile();
            }

        }

        public void resetToDefaults()
        {
            // Setting Checked in code raises no Click, so the files are switched here explicitly.
            Checked = defaultValue;
            foreach (TNPFile file in files)
            {
                if (defaultValue) file.activateFile();
                else file.deactivateFile();
            }
        }

        public String getDescription() { return description; }
        public Boolean getDefaultValue() { return defaultValue; }

    }
}
