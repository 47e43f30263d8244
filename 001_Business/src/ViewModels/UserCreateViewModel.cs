/*
 * Holds new-user details plus multi-choice selections as int arrays. It extends IdentityUser, so
 * Identity's own fields come with it.
 */
using Microsoft.AspNetCore.Identity;
using Data.Models.Domain;
using System.Collections.Generic;

namespace Business.ViewModels
{
    public class UserCreateViewModel : IdentityUser
    {
        public string FullName { get; set; }
        public string CompanyName { get; set; }
        /// <summary>
        /// 'new' hides IdentityUser.Email. Code that holds this object as IdentityUser reads the
        /// base property instead, so the two values can differ.
        /// </summary>
        public new string Email { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public int CompanyType { get; set; }
        public int Region { get; set; }
        public int Country { get; set; }
        /// <summary>
        /// These selections are int arrays, while RegistrationCreateViewModel and UserTokenModel
        /// hold the same fields as strings.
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
        public virtual ICollection<UserToken> UserToken { get; set; }
    }
}
