using System.Drawing;
using System.Windows.Forms;

namespace _eldeNo_CustomScenConfigLite
{
    /// <summary>
    /// Thumbnail at the top of the right column.
    /// </summary>
    class TNPPictureBox : PictureBox
    {
        public TNPPictureBox()
        {
            Width = Configuration.TABPAGE_RIGHT_WIDTH;
            Height = 150;
            SizeMode = PictureBoxSizeMode.Zoom;
        }

        public void setImage(Image image)
        {
            Image = image;
        }
    }
}
