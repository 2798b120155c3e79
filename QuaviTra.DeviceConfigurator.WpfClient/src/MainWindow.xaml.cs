/*
 * A window that refuses to close while blocked and switches the application between English and
 * German. The constructor captures the OS decimal and list separators before the first
 * UpdateCulture call replaces the current culture, then starts in English. Each switch applies the
 * chosen language with those OS separators to the thread, the process defaults,
 * WPFLocalizeExtension and the window's XAML language. App.CultureAwareDispatcherInvoke later
 * restores that culture on threads that have drifted.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls.Primitives;
using QuaviTra.DeviceConfigurator.WpfClient.Internal;

namespace QuaviTra.DeviceConfigurator.WpfClient
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Taken from application resources; with `as`, a missing key leaves them null.
        /// </summary>
        private readonly Style langStyle;
        private readonly Style langSelectedStyle;

        /// <summary>
        /// Captured before UpdateCulture runs. An OS using "," and ";" keeps them after switching
        /// to English.
        /// </summary>
        private readonly string osNumberDecimalSeparator;
        private readonly string osListSeparator;

        public MainWindow()
        {
            this.InitializeComponent();

            this.langStyle = App.Current.Resources["LanguageSelectionButton"] as Style;
            this.langSelectedStyle = App.Current.Resources["LanguageSelectionSelectedButton"] as Style;

            this.osNumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            this.osListSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            // Makes code-page encodings such as Windows-1252 available, which .NET Core does not
            // include by default.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            this.UpdateCulture("en");
        }

        /// <summary>
        /// Set by App when it receives a SetApplicationCloseBehaviorMessage.
        /// </summary>
        public ApplicationCloseBehavior CloseBehavior { get; internal set; }
        
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Block cancels every close attempt. Any other value closes normally.
            if (this.CloseBehavior == ApplicationCloseBehavior.Block)
            {
                e.Cancel = true;
            }
            else
            {
                base.OnClosing(e);
            }
        }

        private void SetDeLanguageButtonHandler(object sender, RoutedEventArgs e)
        {
            this.UpdateCulture("de");
            this.btnLangDe.Style = this.langSelectedStyle;
            this.btnLangEn.Style = this.langStyle;
        }

        private void SetEnLanguageButtonHandler(object sender, RoutedEventArgs e)
        {
            this.UpdateCulture("en");
            this.btnLangEn.Style = this.langSelectedStyle;
            this.btnLangDe.Style = this.langStyle;
        }

        private void UpdateCulture(string culture)
        {
            // CreateSpecificCulture turns "de" into de-DE and "en" into en-US.
            var cultureInfo = CultureInfo.CreateSpecificCulture(culture);
            // Only number and list formatting keep the OS choice. Dates and text still follow the
            // selected language.
            cultureInfo.NumberFormat.NumberDecimalSeparator = this.osNumberDecimalSeparator;
            cultureInfo.TextInfo.ListSeparator = this.osListSeparator;

            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
            CultureInfo.CurrentCulture = cultureInfo;
            CultureInfo.CurrentUICulture = cultureInfo;
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = cultureInfo;
            // WPF bindings format with the element's Language, not CurrentCulture, so it must be
            // set as well.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
        }
    }
}
