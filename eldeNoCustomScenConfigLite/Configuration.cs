/*
 * Holds shared layout sizes and paths; the right-column width also places the menu and sizes the
 * description, documentation and reset controls.
 */
namespace _eldeNo_CustomScenConfigLite
{
    static class Configuration
    {
        public const int TABPAGE_RIGHT_WIDTH = 260;

        public const int DESCRIPTION_BOX_HEIGHT = 100;

        public const int HOME_GROUPINGPANEL_WIDTH = 600;

        public const float SPLITTER_DISTANCE = 0.7f;

        public const string HOME_PANORAMA = "images/Home_Panorama.png";

        public const string SIM_MAIN_FOLDER = "../..";

    }

}
