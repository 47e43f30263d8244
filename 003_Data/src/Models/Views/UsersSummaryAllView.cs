/*
 * Flat row of user data: identity fields, client and affiliate names, lockout end, deleted flag
 * and a single role name, with optional affiliate id.
 */
using System;

namespace Data.Models.Views
{
    public class UsersSummaryAllView
    {
        public string UserId { get; set; }
        public string ClientName { get; set; }
        public string Affiliate { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Null means no lockout end has been set for the user.
        /// </summary>
        public DateTimeOffset? LockoutEnd { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// One role name held as a plain string, not a collection.
        /// </summary>
        public string UserRoleName { get; set; }
        public Guid? AffiliateId { get; set; }

    }
}
