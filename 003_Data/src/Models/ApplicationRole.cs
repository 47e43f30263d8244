/*
 * Identity role with one extra IsCustomRole flag, stored alongside the standard role columns.
 */
using Microsoft.AspNetCore.Identity;

namespace Data.Models
{
    public class ApplicationRole : IdentityRole
    {
        public ApplicationRole() : base()
        { }

        public ApplicationRole(string role) : base(role)
        { }

        public bool IsCustomRole { get; set; }
    }
}
