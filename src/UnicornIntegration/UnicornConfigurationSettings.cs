using System.Collections.Specialized;

namespace LANDETRO.FaxMaker.UnicornIntegration
{
    /// <summary>
    ///     The client, account and service address used to talk to the Unicorn accounts service
    /// </summary>
    public class UnicornConfigurationSettings
    {
        public UnicornConfigurationSettings(string clientId, NameValueCollection appSettings)
        {
            ClientId = clientId;
            // A missing key leaves UnicornApiUrl null. appSettings itself must not be null.
            UnicornApiUrl = appSettings["UnicornApiUrl"];
        }

        public string ClientId { get; private set; }

        public string UnicornApiUrl { get; private set; }

        /// <summary>
        /// These are set by the caller after construction, and ValidateLANDETROAccount signs in
        /// with them.
        /// </summary>
        public string LANDETROUserName { get; set; }

        public string LANDETROPassword { get; set; }
    }
}
