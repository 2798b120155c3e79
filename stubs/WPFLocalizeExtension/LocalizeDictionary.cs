// Stand-in for WPFLocalizeExtension.Engine.LocalizeDictionary (package WPFLocalizeExtension, not served).
using System.ComponentModel;
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Holds the culture the user interface is shown in and tells when it changes.
    /// </summary>
    public class LocalizeDictionary : INotifyPropertyChanged
    {
        private CultureInfo culture = CultureInfo.CurrentUICulture;

        private LocalizeDictionary()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public CultureInfo Culture
        {
            get => this.culture;
            set
            {
                if (value == null)
                {
                    return;
                }

                var changed = !Equals(this.culture, value);
                this.culture = value;
                if (changed)
                {
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Culture)));
                }
            }
        }
    }
}
