// Stand-in for the Unicorn accounts service and its client library, a sign-in service that can't be had here.
// Its accounts are a JSON file (accounts.json beside the program, or the file that the configuration's base URL
// names); a sign-in by username and password gives a token that answers with that account's licences and contact.
// The free licence upgrade check always refuses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Unicorn.AccountsApi.Client.Helpers;
using Unicorn.AccountsApi.Client.Models;
using Unicorn.AccountsApi.Client.Models.Dto;

namespace Unicorn.AccountsApi.Client
{
    public class StagingConfiguration
    {
        /// <param name="baseUrl">The accounts file; a relative path is taken from the application's folder</param>
        /// <param name="authPath">Not used by the stand-in</param>
        /// <param name="timeout">Not used by the stand-in</param>
        public StagingConfiguration(string baseUrl, string authPath, int timeout)
        {
            BaseUrl = baseUrl;
        }

        public string BaseUrl { get; private set; }
    }

    public class AccountsApiClient
    {
        private readonly string accountsFile;
        private readonly Dictionary<string, string> signedIn = new Dictionary<string, string>();

        /// <remarks>The client id, product code, HTTP client and proxy are not used by the stand-in</remarks>
        public AccountsApiClient(string clientId, string productCode, HttpClient httpClient, StagingConfiguration configuration, IWebProxy proxy)
        {
            accountsFile = Path.Combine(AppContext.BaseDirectory, configuration.BaseUrl);
        }

        public async Task<TokenResponse> AuthenticateAsync(string username, string password)
        {
            var response = new TokenResponse();
            Account account = await FindAccountAsync(username, response);
            if (account != null && account.Password != password)
            {
                response.Result = new Result(FailureReason.WrongPassword, string.Format("Wrong password for {0}", username));
            }
            else if (account != null)
            {
                response.AuthorizationToken = Guid.NewGuid().ToString();
                signedIn[response.AuthorizationToken] = username;
            }
            return response;
        }

        public async Task<LicensesResponse> GetLicensesAsync(string authorizationToken)
        {
            var response = new LicensesResponse();
            Account account = await FindAccountAsync(SignedInUser(authorizationToken), response);
            if (account != null)
            {
                response.Licenses = account.Licenses;
            }
            return response;
        }

        public async Task<ContactResponse> GetContactAsync(string authorizationToken)
        {
            var response = new ContactResponse();
            Account account = await FindAccountAsync(SignedInUser(authorizationToken), response);
            if (account != null)
            {
                response.Contact = account.Contact;
            }
            return response;
        }

        public Task<Response> VerifyFreeLicenseUpgradeAsync(VerifyFreeLicenseUpgradeRequest request)
        {
            return Task.FromResult(new Response { Result = new Result(FailureReason.Refused, "The free licence upgrade is refused") });
        }

        private string SignedInUser(string authorizationToken)
        {
            string username;
            return signedIn.TryGetValue(authorizationToken ?? string.Empty, out username) ? username : null;
        }

        private async Task<Account> FindAccountAsync(string username, Response response)
        {
            List<Account> accounts;
            try
            {
                accounts = LicenseHelper.FromJson<List<Account>>(await File.ReadAllTextAsync(accountsFile));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is JsonException)
            {
                response.Result = new Result(FailureReason.ServiceUnreachable, ex.Message);
                return null;
            }

            Account account = accounts.Find(a => a.Username == username);
            response.Result = account != null ? new Result(FailureReason.None, null) : new Result(FailureReason.UnknownUser, string.Format("Unknown user {0}", username));
            return account;
        }

        private class Account
        {
            public string Username { get; set; }

            public string Password { get; set; }

            public Contact Contact { get; set; }

            public List<License> Licenses { get; set; }
        }
    }
}

namespace Unicorn.AccountsApi.Client.Models
{
    public class License
    {
        public string ProductKey { get; set; }

        public bool IsExpired { get; set; }
    }

    public class Contact
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Company { get; set; }
    }

    public enum FailureReason
    {
        None,
        UnknownUser,
        WrongPassword,
        ServiceUnreachable,
        Refused
    }

    public class Result
    {
        public Result(FailureReason failure, string message)
        {
            Failure = failure;
            Message = message;
        }

        public bool IsSuccess
        {
            get { return Failure == FailureReason.None; }
        }

        public FailureReason Failure { get; private set; }

        public string Message { get; private set; }
    }
}

namespace Unicorn.AccountsApi.Client.Models.Dto
{
    public class Response
    {
        public Result Result { get; set; }
    }

    public class TokenResponse : Response
    {
        public string AuthorizationToken { get; set; }
    }

    public class LicensesResponse : Response
    {
        public List<License> Licenses { get; set; }
    }

    public class ContactResponse : Response
    {
        public Contact Contact { get; set; }
    }

    public class VerifyFreeLicenseUpgradeRequest
    {
        public string AuthorizationToken { get; set; }

        public string ProductKey { get; set; }
    }
}

namespace Unicorn.AccountsApi.Client.Helpers
{
    public static class LicenseHelper
    {
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        ///     The text a licence shows in the list of licences: its product key
        /// </summary>
        public static string GetSelectManualLicense(string productKey, bool isValid, string baseDir)
        {
            return productKey;
        }
    }
}
