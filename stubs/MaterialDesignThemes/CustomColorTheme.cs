// Stand-in for MaterialDesignThemes.Wpf.CustomColorTheme and BaseTheme (package MaterialDesignThemes, not served).
using System.Windows;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public enum BaseTheme
    {
        Inherit,
        Light,
        Dark,
    }

    /// <summary>
    /// Puts the primary and secondary colours as brushes under the keys PrimaryHueMidBrush and
    /// SecondaryHueMidBrush, and the base theme's background and foreground under
    /// MaterialDesignPaper and MaterialDesignBody.
    /// </summary>
    public class CustomColorTheme : ResourceDictionary
    {
        private BaseTheme baseTheme;
        private Color? primaryColor;
        private Color? secondaryColor;

        public BaseTheme BaseTheme
        {
            get => this.baseTheme;
            set
            {
                this.baseTheme = value;
                this["MaterialDesignPaper"] = new SolidColorBrush(value == BaseTheme.Dark ? Color.FromRgb(0x30, 0x30, 0x30) : Colors.White);
                this["MaterialDesignBody"] = new SolidColorBrush(value == BaseTheme.Dark ? Colors.White : Color.FromRgb(0x21, 0x21, 0x21));
            }
        }

        public Color? PrimaryColor
        {
            get => this.primaryColor;
            set
            {
                this.primaryColor = value;
                this.SetBrush("PrimaryHueMidBrush", value);
            }
        }

        public Color? SecondaryColor
        {
            get => this.secondaryColor;
            set
            {
                this.secondaryColor = value;
                this.SetBrush("SecondaryHueMidBrush", value);
            }
        }

        private void SetBrush(string key, Color? color)
        {
            if (color.HasValue)
            {
                this[key] = new SolidColorBrush(color.Value);
            }
            else
            {
                this.Remove(key);
            }
        }
    }
}
