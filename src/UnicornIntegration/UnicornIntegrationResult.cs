/*
 * UnicornClient fills this result in one of three ways. On success it sets IsSuccess with the
 * token and the licences. An account with no licences sets NoKeyFound. A failed response sets at
 * most one failure flag, taken from the response's failure reason.
 */
using System.Collections.Generic;
using Unicorn.AccountsApi.Client.Models;

namespace LANDETRO.FaxMaker.UnicornIntegration
{
    /// <summary>
    ///     The outcome of validating a LANDETRO account
    /// </summary>
    public class UnicornIntegrationResult
    {
        public bool IsSuccess { get; set; }

        public string AuthenticationToken { get; set; }

        /// <summary>
        /// Left null unless the validation succeeded.
        /// </summary>
        public List<License> LicenseKeys { get; set; }

        public bool IsNetworkFailed { get; set; }

        public bool IsInvalidPassword { get; set; }

        public bool IsInvalidUsername { get; set; }

        public bool NoKeyFound { get; set; }

        public bool IsFailedToUpgrade { get; set; }
    }
}
