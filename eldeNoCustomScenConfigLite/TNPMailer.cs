/*
 * Base for mail-style dialogs: a fixed 300x300, non-resizable form that takes its theme and style
 * manager from the main window's static manager.
 */
using System.Windows.Forms;
using MetroFramework.Forms;
using System.Drawing;

namespace _eldeNo_CustomScenConfigLite
{
    class TNPMailer : MetroForm
    {
        public TNPMailer()
        {
            Theme = Main.styleManager.Theme;
            StyleManager = Main.styleManager;

            ClientSize = new Size(300, 300);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TNPMailer";
            Resizable = false;
            SizeGripStyle = SizeGripStyle.Hide;
        }
    }
}
