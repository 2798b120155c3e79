// Stand-in for Auth0.OidcClient.Auth0ClientBase (package Auth0.OidcClient.Core, not served): sign-in gives a plain user without role claims.
using System.Security.Claims;
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Browser;

namespace Auth0.OidcClient
{
    public class Auth0ClientOptions
    {
        public string Domain { get; set; }

        public string ClientId { get; set; }

        public bool EnableTelemetry { get; set; }

        public IBrowser Browser { get; set; }
    }

    /// <summary>
    /// Contacts no identity provider: a login gives a plain user (a name claim only, no role claim), a logout does nothing.
    /// </summary>
    public abstract class Auth0ClientBase
    {
        protected Auth0ClientBase(Auth0ClientOptions options, string platformName)
        {
            this.Options = options ?? throw new ArgumentNullException(nameof(options));
        }

        protected Auth0ClientOptions Options { get; }

        public virtual Task<LoginResult> LoginAsync(object extraParameters = null, CancellationToken cancellationToken = default)
        {
            var user = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("name", "user") }, "stand-in"));
            return Task.FromResult<LoginResult>(new PlainLoginResult(user));
        }

        public virtual Task<BrowserResultType> LogoutAsync(bool federated = false, object extraParameters = null, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(BrowserResultType.Success);
        }

        private sealed class PlainLoginResult : LoginResult
        {
            private readonly ClaimsPrincipal user;

            public PlainLoginResult(ClaimsPrincipal user) => this.user = user;

            public override ClaimsPrincipal User => this.user;
        }
    }
}
