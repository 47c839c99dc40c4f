// Stand-in for the MetroFramework UI library (not served by any registry here): plain Windows
// Forms controls with the members the configurator calls; a theme sets dark or light colours and
// a style sets the accent colour.
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Components;

namespace MetroFramework
{
    public enum MetroColorStyle { Default, Black, White, Silver, Blue, Green, Lime, Teal, Orange, Brown, Pink, Magenta, Purple, Red, Yellow }

    public enum MetroThemeStyle { Default, Light, Dark }

    internal static class MetroColors
    {
        internal static Color Back(MetroThemeStyle theme) { return theme == MetroThemeStyle.Dark ? Color.FromArgb(17, 17, 17) : Color.White; }

        internal static Color Fore(MetroThemeStyle theme) { return theme == MetroThemeStyle.Dark ? Color.FromArgb(204, 204, 204) : Color.Black; }

        internal static void Apply(Control control, MetroThemeStyle theme)
        {
            control.BackColor = Back(theme);
            control.ForeColor = Fore(theme);
        }

        internal static Color Accent(MetroColorStyle style)
        {
            switch (style)
            {
                case MetroColorStyle.Silver: return Color.FromArgb(85, 85, 85);
                case MetroColorStyle.Orange: return Color.FromArgb(243, 119, 53);
                default: return Color.FromArgb(0, 174, 219);
            }
        }
    }
}

namespace MetroFramework.Components
{
    /// <summary>Applies its theme's colours to its owner form.</summary>
    public class MetroStyleManager
    {
        private MetroThemeStyle theme = MetroThemeStyle.Light;
        private MetroColorStyle style = MetroColorStyle.Blue;

        public Forms.MetroForm Owner { get; set; }

        public MetroColorStyle Style
        {
            get { return style; }
            set { style = value; if (Owner != null) Owner.Style = value; }
        }

        public MetroThemeStyle Theme
        {
            get { return theme; }
            set { theme = value; if (Owner != null) Owner.Theme = value; }
        }
    }

    public class MetroToolTip : ToolTip
    {
    }
}

namespace MetroFramework.Forms
{
    public class MetroForm : Form
    {
        private MetroThemeStyle theme = MetroThemeStyle.Light;
        private MetroColorStyle style = MetroColorStyle.Blue;

        public MetroForm()
        {
            Theme = MetroThemeStyle.Light;
            StartPosition = FormStartPosition.CenterScreen;
        }

        public MetroStyleManager StyleManager { get; set; }

        public MetroColorStyle Style
        {
            get { return style; }
            set { style = value; Invalidate(); }
        }

        public MetroThemeStyle Theme
        {
            get { return theme; }
            set { theme = value; MetroColors.Apply(this, value); }
        }

        public bool Resizable
        {
            get { return FormBorderStyle == FormBorderStyle.Sizable; }
            set { FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var brush = new SolidBrush(MetroColors.Accent(style)))
                e.Graphics.FillRectangle(brush, 0, 0, ClientSize.Width, 5);
        }
    }
}

namespace MetroFramework.Controls
{
    public class MetroTabControl : TabControl
    {
        public MetroColorStyle Style { get; set; }
    }

    public class MetroButton : Button
    {
        private MetroThemeStyle theme;

        public MetroButton()
        {
            FlatStyle = FlatStyle.Flat;
        }

        public MetroThemeStyle Theme
        {
            get { return theme; }
            set { theme = value; MetroColors.Apply(this, value); }
        }
    }

    public class MetroTextBox : TextBox
    {
        private MetroThemeStyle theme;

        public MetroThemeStyle Theme
        {
            get { return theme; }
            set { theme = value; MetroColors.Apply(this, value); }
        }
    }

    public class MetroCheckBox : CheckBox
    {
    }
}
