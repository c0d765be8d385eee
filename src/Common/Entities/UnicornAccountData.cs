namespace LANDETRO.FaxMaker.Common.Entities
{
    /// <summary>
    ///     The LANDETRO account and license chosen during the installation
    /// </summary>
    public class UnicornAccountData
    {
        public string ClientId { get; set; }

        public string LicenseKey { get; set; }

        public string Username { get; set; }

        /// <summary>
        /// XmlSerializer writes every public read-write property, this one included, as plain
        /// element text.
        /// </summary>
        public string Password { get; set; }

        public string UnicornLicense { get; set; }

        public string UnicornContact { get; set; }
    }
}
