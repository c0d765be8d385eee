using System.Threading.Tasks;
using LANDETRO.FaxMaker.Logging;
using Unicorn.AccountsApi.Client;
using Unicorn.AccountsApi.Client.Models;
using Unicorn.AccountsApi.Client.Models.Dto;

namespace LANDETRO.FaxMaker.UnicornIntegration
{
    /// <summary>
    ///     Talks to the Unicorn accounts service on behalf of a LANDETRO account
    /// </summary>
    public class UnicornClient
    {
        private readonly IFaxMakerLogger logger;
        private AccountsApiClient accountsClient;
        private string authorizationToken;

        public UnicornClient(IFaxMakerLogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        ///     Signs in with the account of the settings and gets its licenses
        /// </summary>
        /// <param name="settings">The client, account and service address</param>
        /// <param name="verifyUpgrade">Not used</param>
        /// <returns>Success with the token and the licenses, else the reason of the failure</returns>
        public async Task<UnicornIntegrationResult> ValidateLANDETROAccount(UnicornConfigurationSettings settings, bool verifyUpgrade)
        {
            var result = new UnicornIntegrationResult();
            // Each validation makes a new client. GetContactDetails uses this client and the token
            // kept below, so it needs an earlier successful sign-in.
            accountsClient = new AccountsApiClient(settings.ClientId, "FAX", null, new StagingConfiguration(settings.UnicornApiUrl, "/auth/token", 60000), null);

            TokenResponse tokenResp = await accountsClient.AuthenticateAsync(settings.LANDETROUserName, settings.LANDETROPassword);
            if (tokenResp.Result.IsSuccess == false)
            {
                // IsSuccess stays false and the flags give the reason. No token is kept.
                ResponseFailed(result, tokenResp, "ValidateLANDETROAccount", "Authenticate", logger);
                return result;
            }
            // This token is kept for GetContactDetails.
            authorizationToken = tokenResp.AuthorizationToken;

            LicensesResponse licensesResp = await accountsClient.GetLicensesAsync(authorizationToken);
            if (licensesResp.Result.IsSuccess == false)
            {
                ResponseFailed(result, licensesResp, "ValidateLANDETROAccount", "GetLicenses", logger);
                return result;
            }

            // Signing in with no licences is not a success. Only NoKeyFound is set, and no failure
            // flag.
            if (licensesResp.Licenses.Count == 0)
            {
                result.NoKeyFound = true;
                return result;
            }

            result.IsSuccess = true;
            result.AuthenticationToken = authorizationToken;
            result.LicenseKeys = licensesResp.Licenses;
            return result;
        }

        /// <summary>
        ///     Gets the contact of the account that ValidateLANDETROAccount signed in
        /// </summary>
        public Task<ContactResponse> GetContactDetails(UnicornConfigurationSettings settings)
        {
            // This needs ValidateLANDETROAccount to have run first; before that, accountsClient is
            // null.
            return accountsClient.GetContactAsync(authorizationToken);
        }

        /// <summary>
        ///     Logs a failed response and marks the result failed with its reason
        /// </summary>
        public static void ResponseFailed(UnicornIntegrationResult result, Response response, string context, string operation, IFaxMakerLogger logger)
        {
            logger.Error("{0}: {1} failed ({2}): {3}", context, operation, response.Result.Failure, response.Result.Message);

            result.IsSuccess = false;
            // Every call sets all three flags again, so at most one holds. A failure with any
            // other reason leaves all three false.
            result.IsNetworkFailed = response.Result.Failure == FailureReason.ServiceUnreachable;
            result.IsInvalidUsername = response.Result.Failure == FailureReason.UnknownUser;
            result.IsInvalidPassword = response.Result.Failure == FailureReason.WrongPassword;
        }
    }
}
