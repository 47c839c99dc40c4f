/*
 * Read-only multiline box sized to the right column, where hover handlers across the tab show help
 * text; it is disabled so the user cannot edit it.
 */
using MetroFramework.Controls;

namespace _eldeNo_CustomScenConfigLite
{
    class TNPDescription : MetroTextBox
    {
        public TNPDescription()
        {
            Width = Configuration.TABPAGE_RIGHT_WIDTH;
            Height = Configuration.DESCRIPTION_BOX_HEIGHT;
            Multiline = true;
            Enabled = false;
        }
        public void setDescription(string description)
        {
            Text = description;
        }    

    }
}
