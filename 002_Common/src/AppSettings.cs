/*
 * Plain settings holder with settable properties and no logic; each value is whatever the caller
 * binds or assigns.
 */
namespace Common
{
    public class AppSettings
    {
        public string SiteName { get; set; }
        public string SiteUrl { get; set; }
        public string EmailSenderAddress { get; set; }
        public string SigningKey { get; set; }
        public string SecretKey { get; set; }
        public string SiteApiUrl { get; set; }
        /// <summary>
        /// The flag and the address list are separate values; nothing here parses
        /// RestrictedIpAddresses or ties it to the flag.
        /// </summary>
        public bool RestrictIpAddressFeature { get; set; }

        public string RestrictedIpAddresses { get; set; }
        public string AzureStorageConnection { get; set; }

        public string AzureSASToken { get; set; }
        public string ValsanoUrl { get; set; }
        public string WpUrl { get; set; }
        /// <summary>
        /// AdminEmails is an array and stays null unless assigned.
        /// </summary>
        public string[] AdminEmails { get; set; }
    }
}
