/*
 * Serves as the OIDC client's browser by passing each login request's options to the dialog
 * service and returning the dialog's result unchanged.
 */
using Duende.IdentityModel.OidcClient.Browser;

namespace QuaviTra.DeviceConfigurator.WpfClient.Services
{
    public class Auth0WebView2Service : IBrowser
    {
        private readonly IDialogService dialogService;

        public Auth0WebView2Service(IDialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            return await dialogService.LoginAsync(options);
        }
    }
}
