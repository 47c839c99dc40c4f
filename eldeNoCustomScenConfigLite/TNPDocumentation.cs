/*
 * A right-column button that opens a documentation file with the program the shell associates with
 * it. On hover it shows a fixed help sentence in the description box.
 */
using MetroFramework.Controls;
using System;
using System.Diagnostics;

namespace _eldeNo_CustomScenConfigLite
{
    class TNPDocumentation : MetroButton
    {
        string description, path;
        
        private TNPDescription descriptionBox;
        TNPErrorPanel errorPanel;

        public TNPDocumentation(string path, TNPDescription descriptionBox, TNPErrorPanel errorPanel)
        {
            Width = Configuration.TABPAGE_RIGHT_WIDTH;
            Text = "Open the Documentation";
            description = "Click to open the documentation which probably holds the answers to your questions!";
            this.path = path;
            this.descriptionBox = descriptionBox;
            this.errorPanel = errorPanel;
            MouseEnter += TNPDocumentation_MouseEnter;
            Click += TNPDocumentation_Click;
        }

        private void TNPDocumentation_Click(object sender, EventArgs e)
        {
            try
            {
                // Process.Start with a file path hands the file to the shell. Any failure, such as
                // no associated program, is caught and shown as a plain error-panel message
                // without details.
                Process.Start(path);
            }
            catch
            {
                errorPanel.setMessage("Could not start the default PDF program!");
            }

        }

        private void TNPDocumentation_MouseEnter(object sender, EventArgs e)
        {
            descriptionBox.setDescription(description);
        }

    }
}
