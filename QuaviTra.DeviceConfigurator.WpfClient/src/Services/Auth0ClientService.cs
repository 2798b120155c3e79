/*
 * Wraps the Auth0 OIDC client for the WPF app. It sends the login page through
 * Auth0WebView2Service and keeps the signed-in user's name, authenticated flag and role set.
 * LoginAsync and LogoutAsync first reset that state to logged out, then call the base client, then
 * raise AuthenticationChangedEvent so listeners can read the new state. Roles come from matching
 * the values of one claim type against a fixed table.
 */
using Auth0.OidcClient;
using Duende.IdentityModel.OidcClient;
using QuaviTra.DeviceConfigurator.WpfClient.OEM;
using QuaviTra.DeviceConfigurator.WpfClient.Options;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.NetStd.Devices.Authentication;
using Microsoft.Extensions.Options;

namespace QuaviTra.DeviceConfigurator.WpfClient.Services
{
    public class Auth0ClientService : Auth0ClientBase
    {
        /// <summary>
        /// Starts as {None}; a successful login replaces it with only the matched roles, which may
        /// be empty.
        /// </summary>
        public HashSet<PCS10Role> UserRoles { get; private set; } = new HashSet<PCS10Role>() { PCS10Role.None };

        readonly IDialogService dialogService;
        readonly string claimType = "https://quavitra.at/roles";
        /// <summary>
        /// Maps claim values to roles; a user carrying several listed values gets every matching
        /// role.
        /// </summary>
        readonly IReadOnlyDictionary<string, PCS10Role> roles = new Dictionary<string, PCS10Role>() {
                { ("QuaviTra Intern"), PCS10Role.EEUser},
                { ("PCS10-Service") , PCS10Role.Service},
                { ("PCS10-Developer") , PCS10Role.Developer},
                };
        public event AsyncEventHandler<EventArgs> AuthenticationChangedEvent;
        public bool Available { get; }
        public string UserName { get; private set; }

        public string UserRoleString
        {
            get
            {
                // Reports the highest role by enum order. An authenticated user with no matching
                // claim has an empty set, which is reported as None.
                return UserRoles.DefaultIfEmpty(PCS10Role.None).Max().ToString();
            }
        }

        public bool IsAuthenticated { get; private set; }
        public Auth0ClientService(IOptions<Auth0Options> options, Auth0WebView2Service browser, IDialogService dialogService) : base(new() { Domain = options?.Value.Domain, ClientId = options?.Value.ClientId, EnableTelemetry = options?.Value.EnableTelemetry ?? false, Browser = browser }, "wpf")
        {
            // False for an OEM build or when the domain or client ID is missing or empty.
            Available = (!OEMLoader.Instance.IsOEM && !string.IsNullOrEmpty(options?.Value?.Domain) && !string.IsNullOrEmpty(options?.Value?.ClientId));
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        }
        public async Task<bool> LoginAsync()
        {
            // Reset first, so an error result or an exception leaves the service logged out.
            UserName = string.Empty;
            IsAuthenticated = false;
            UserRoles = new HashSet<PCS10Role>() { PCS10Role.None };
            try
            {
                Duende.IdentityModel.OidcClient.LoginResult loginResult = await base.LoginAsync();
                if (!loginResult.IsError)
                {
                    UserName = loginResult.User.FindFirst(c => c.Type == "name")?.Value;
                    IsAuthenticated = true;

                    var roles = new HashSet<PCS10Role>();
                    // Example: claim values for service and developer yield {Service, Developer};
                    // values not in the table are ignored.
                    foreach (var role in this.roles.Where(r => loginResult.User.HasClaim(claimType, r.Key)).Select(r=>r.Value))
                    {
                        roles.Add(role);
                    }
                    UserRoles = roles;
                }
                // Raised for error results as well as success, so listeners also see the reset
                // state.
                if (AuthenticationChangedEvent != null)
                {
                    await AuthenticationChangedEvent(this, EventArgs.Empty);
                }
                return !loginResult.IsError;
            }
            catch (Exception)
            {
                await dialogService.OpenErrorDialogAsync(Strings.Auth0_LoginError);
                return false;
            }
        }

        public async Task LogoutAsync()
        {
            UserName = string.Empty;
            IsAuthenticated = false;
            UserRoles = new HashSet<PCS10Role>() { PCS10Role.None };

            // Local state is cleared before this call, so it stays logged out even if the call
            // throws; the event is then not raised.
            await base.LogoutAsync();
            
            if (AuthenticationChangedEvent != null)
            {
                await AuthenticationChangedEvent(this, EventArgs.Empty);
            }
        }
    }
}
