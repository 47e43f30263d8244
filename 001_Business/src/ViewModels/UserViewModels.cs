/*
 * Holds the user data that account reads return: GetUserList pages UserViewModel items, and
 * GetUser returns the fuller UserModel, which inherits the listing fields.
 */
namespace Business.ViewModels
{
    /// <summary>
    /// A user in a list of users.
    /// </summary>
    public class UserViewModel
    {
        /// <summary>
        /// Id is the account id as a string, the form GetUser and DeleteUser take.
        /// </summary>
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public string CompanyName { get; set; }
    }

    /// <summary>
    /// A user's whole profile, with its lists read back as ids.
    /// </summary>
    public class UserModel : UserViewModel
    {
        public string PhoneNumber { get; set; }
        public int CompanyType { get; set; }
        public int Region { get; set; }
        public int Country { get; set; }
        /// <summary>
        /// These five arrays match the five string fields of RegistrationCreateViewModel, where
        /// each list is one string.
        /// </summary>
        public int[] BusinessRegions { get; set; }
        public int[] BusinessCountries { get; set; }
        public int[] InterestSectors { get; set; }
        public int[] InterestSubSectors { get; set; }
        public int[] ReasonsToJoin { get; set; }
        public bool CommunicationPreference { get; set; }
        public bool IntelligencePreference { get; set; }
        public bool InteractionPreference { get; set; }
        public bool MarketplacePreference { get; set; }
        public bool AgreeTermsAndConditions { get; set; }
    }
}
