/*
 * Holds the data entered when registering a new account. Extending IdentityUser means the Identity
 * fields, such as Email, UserName and PasswordHash, come with it.
 */
using Microsoft.AspNetCore.Identity;
using Data.Models.Domain;
using System.Collections.Generic;

namespace Business.ViewModels.RegistrationViewModels
{
    public class RegistrationCreateViewModel : IdentityUser
    {
        public  string FullName { get; set; }
        public string CompanyName { get; set; }
        public  int CompanyType { get; set; }
        /// <summary>
        /// The password as entered, separate from the inherited PasswordHash, which this class does
        /// not fill.
        /// </summary>
        public  string Password { get; set; }
        public  string ConfirmPassword { get; set; }
        public  int Region { get; set; }
        public  int Country { get; set; }
        /// <summary>
        /// Multi-choice answers are single strings here, whereas UserCreateViewModel takes the same
        /// fields as int arrays.
        /// </summary>
        public string BusinessRegions { get; set; }
        public string BusinessCountries { get; set; }
        public string InterestSectors { get; set; }
        public string InterestSubSectors { get; set; }
        public string ReasonsToJoin { get; set; }
        public bool CommunicationPreference { get; set; }
        public bool IntelligencePreference { get; set; }
        public bool InteractionPreference { get; set; }
        public bool MarketplacePreference { get; set; }
        public bool AgreeTermsAndConditions { get; set; }
        public virtual ICollection<UserToken> UserToken { get; set; }
    }
}
