/*
 * Holds a user's id and registration details as plain fields with no IdentityUser base, so it
 * carries only what is listed here.
 */
namespace Business.ViewModels
{
    public class UserTokenModel
    {
        public string Id { get; set; }
        /// <summary>
        /// Named Full_Name, not FullName as in the create models, so mapping by property name will
        /// not pair them.
        /// </summary>
        public string Full_Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string CompanyName { get; set; }
        public int CompanyType { get; set; }
        public int Region { get; set; }
        public int Country { get; set; }
        /// <summary>
        /// Singular BusinessRegion, unlike BusinessRegions elsewhere, so mapping by property name
        /// skips this field too.
        /// </summary>
        public string BusinessRegion { get; set; }
        public string BusinessCountries { get; set; }
        public string InterestSectors { get; set; }
        public string InterestSubSectors { get; set; }
        public string ReasonsToJoin { get; set; }
        public bool CommunicationPreference { get; set; }
        public bool IntelligencePreference { get; set; }
        public bool InteractionPreference { get; set; }
        public bool MarketplacePreference { get; set; }
        public bool AgreeTermsAndConditions { get; set; }
    }
}
