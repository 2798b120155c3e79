using System.Globalization;

using QuaviTra.DeviceConfigurator.WpfClient.OEM;

using WPFLocalizeExtension.Engine;

namespace QuaviTra.DeviceConfigurator.WpfClient.Services
{
    /// <summary>
    ///     Provider to localise UI entries usage of markup extensions and built-in WPF localisation.
    ///     See following Article for additional information:
    ///     https://codeproject.com/articles/1031238/wpf-localization-for-dummies.
    /// </summary>
    public static class LocalizationProvider
    {
        /// <summary>
        ///     Occurs when the culture of the localization dictionary has changed.
        /// </summary>
        public static event Action<string>? LanguageChanged;

        /// <summary>
        ///     Gets the current culture information.
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            // This reflects the culture of the WPFLocalizeExtension dictionary, not the thread
            // culture.
            get { return LocalizeDictionary.Instance.Culture; }
        }

        /// <summary>
        ///     Provides the single localized value, based on the localization key.
        /// </summary>
        /// <typeparam name="T">There are various types of resources.</typeparam>
        /// <param name="key">The localization key e.g. OkButton.</param>
        /// <returns>The localized text for the current language.</returns>
        public static string GetLocalizedValue<T>(string key)
        {
            // The type parameter is not used. Every key resolves to a string through the OEM
            // loader.
            return OEMLoader.Instance.ResolveResource(key);
        }

        /// <summary>
        ///     Initialises the localization provider.
        /// </summary>
        public static void Setup()
        {
            // Setup must run once before LanguageChanged can fire. Each further call adds another
            // handler and raises the event again for a single change.
            LocalizeDictionary.Instance.PropertyChanged += (s, e) =>
            {
                // Only changes to Culture are forwarded. Other property changes on the dictionary
                // are ignored.
                if (e.PropertyName == nameof(LocalizeDictionary.Culture))
                {
                    // Subscribers receive the culture name, such as "de-DE", rather than the
                    // CultureInfo.
                    LanguageChanged?.Invoke(CurrentCulture.Name);
                }
            };
        }
    }
}
