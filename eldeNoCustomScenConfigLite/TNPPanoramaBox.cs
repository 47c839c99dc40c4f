using System.Windows.Forms;

namespace _eldeNo_CustomScenConfigLite
{
    /// <summary>
    /// Panorama across the top of the tab.
    /// </summary>
    class TNPPanoramaBox : TNPPictureBox
    {
        public TNPPanoramaBox()
        {
            Dock = DockStyle.Top;
            SizeMode = PictureBoxSizeMode.StretchImage;
        }
    }
}
