using Data.Models.Domain;
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;

namespace Data.Models
{
    /// <summary>
    /// Identity user with company and interest details added.
    /// </summary>
    public class ApplicationUser : IdentityUser
    {
        public string FullName { get; set; }
        public string CompanyName { get; set; }
        public int CompanyType { get; set; }
        public int Region { get; set; }
        public int Country { get; set; }
        /// <summary>
        /// These plural fields hold several values packed into a single string. How they are
        /// encoded is decided by the code that writes them.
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

        /// <summary>
        /// A disabled account: its password still checks out, but login is refused.
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// Login tokens owned by this user. The foreign key is configured in VALSANOContext.
        /// </summary>
        public virtual ICollection<UserToken> UserToken { get; set; }
    }
}
