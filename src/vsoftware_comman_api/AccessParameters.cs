using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensibility;

namespace vsoftware_comman_api
{
    /// <summary>
    /// The Office 365 session: sign-in settings, the signed-in token and the EWS service built on it.
    /// One MSAL public client per instance keeps the token cache for the silent refresh.
    /// </summary>
    public class AccessParameters
    {
        static readonly string[] Scopes = { "https://outlook.office365.com/EWS.AccessAsUser.All" };
        IPublicClientApplication app;

        public string _login_type { get; set; }
        public string currentmailbox { get; set; }
        public ExchangeService exservices { get; set; }
        public DateTimeOffset session_expire_time { get; set; }
        public AuthenticationResult authResult { get; set; }
        public string enterprise_client_id { get; set; }
        public string enterprise_tenant_id { get; set; }
        public string Tenant_type { get; set; }
        public bool _delete_action { get; set; }
        /// <summary>Where MSAL's HTTP calls go; null for Microsoft's sign-in service itself.</summary>
        public IMsalHttpClientFactory http_client_factory { get; set; }
        /// <summary>The sign-in window; null for MSAL's own.</summary>
        public ICustomWebUi custom_web_ui { get; set; }

        IPublicClientApplication App
        {
            get
            {
                if (app == null)
                {
                    PublicClientApplicationBuilder builder = PublicClientApplicationBuilder.Create(enterprise_client_id)
                        .WithAuthority(AzureCloudInstance.AzurePublic, Tenant_type ?? enterprise_tenant_id)
                        .WithRedirectUri("http://localhost");
                    if (http_client_factory != null)
                    {
                        builder = builder.WithHttpClientFactory(http_client_factory);
                    }
                    app = builder.Build();
                }
                return app;
            }
        }

        /// <summary>Interactive sign-in.</summary>
        public async Task<AuthenticationResult> GetAccessToken(AccessParameters access_paramiter)
        {
            AcquireTokenInteractiveParameterBuilder request = access_paramiter.App.AcquireTokenInteractive(Scopes);
            if (access_paramiter.custom_web_ui != null)
            {
                request = request.WithCustomWebUi(access_paramiter.custom_web_ui);
            }
            AuthenticationResult result = await request.ExecuteAsync();
            access_paramiter.session_expire_time = result.ExpiresOn;
            return result;
        }

        /// <summary>Silent refresh of the cached account; without one, or when it is refused, signs in again.</summary>
        public async Task<AuthenticationResult> RefreshAccessToken(AuthenticationResult authResult, AccessParameters access_paramiter)
        {
            IAccount account = (await access_paramiter.App.GetAccountsAsync()).FirstOrDefault();
            try
            {
                authResult = await access_paramiter.App.AcquireTokenSilent(Scopes, account).WithForceRefresh(true).ExecuteAsync();
            }
            catch (MsalUiRequiredException)
            {
                return await GetAccessToken(access_paramiter);
            }
            access_paramiter.session_expire_time = authResult.ExpiresOn;
            return authResult;
        }
    }
}
