/*
 * Hosts a WebView2 browser for sign-in. On load, it creates the WebView2 core if none exists yet,
 * using the application data path for user data, and then navigates to the view model's start URL.
 * Each navigation is checked, and the first one whose URI begins with the end URL is stored as a
 * successful browser result before the dialog closes. Both handlers cast the sender's DataContext
 * to Auth0DialogViewModel, so any other context throws.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;

using QuaviTra.DeviceConfigurator.WpfClient.Extensions;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Dialog;

/// <summary>
/// Interaction logic for Auth0DialogView.xaml.
/// </summary>
public partial class Auth0DialogView : UserControl
{
    public Auth0DialogView()
    {
        this.InitializeComponent();
    }

    private void WebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
    {
        Auth0DialogViewModel viewModel = (Auth0DialogViewModel)((FrameworkElement)sender).DataContext;

        // This is a prefix match, so any URI that extends the end URL counts, and the whole URI is
        // passed on as Response. The navigation itself is not cancelled.
        if (e.Uri.StartsWith(viewModel.BrowserOptions.EndUrl))
        {
            viewModel.Result = new Duende.IdentityModel.OidcClient.Browser.BrowserResult
            {
                ResultType = Duende.IdentityModel.OidcClient.Browser.BrowserResultType.Success,
                Response = e.Uri.ToString(),
            };
            viewModel.Close();
        }
    }

    private async void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        Auth0DialogViewModel viewModel = (Auth0DialogViewModel)((FrameworkElement)sender).DataContext;

        // The core is created once. A later load reuses it and only navigates to the start URL
        // again.
        if (this.WebView.CoreWebView2 == null)
        {
            CoreWebView2EnvironmentOptions options = new()
            {
                AllowSingleSignOnUsingOSPrimaryAccount = true,
            };

            CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(userDataFolder: LocalFileSettingsStorage.ApplicationDataPath, options: options);
            await this.WebView.EnsureCoreWebView2Async(env);
        }

        this.WebView.CoreWebView2.Navigate(viewModel.BrowserOptions.StartUrl);
    }
}
