/*
 * Seeds Identity data: SeedRoles creates the three role names through RoleManager, SeedUserAdmin
 * and SeedPortalUser insert fixed accounts straight through a UserStore with a hashed
 * caller-supplied password, and the ApplyRoles methods put each account in its role. Each method
 * that writes checks for existing data first and returns or skips, so repeated runs add nothing.
 * Roles must exist before the ApplyRoles methods run, and those methods need the user loaded by
 * the caller; a null user makes them return at once.
 */
using Data.Models;
using Data.Models.Domain;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Data
{
    public static class DbInitializer
    {
        public static void InitialiseTest(VALSANOContext context)
        {
        }

        /// <summary>
        /// Names of the roles SeedRoles creates; RoleManager stores their upper-cased forms as
        /// NormalizedName, which SeedRoleClaims compares against.
        /// </summary>
        static readonly string[] Roles = new[] { "Admin", "PortalUser", "LiveHost" };

        public static async Task SeedRoles(IServiceProvider serviceProvider)
        {
            var roleManager = serviceProvider.GetRequiredService<RoleManager<ApplicationRole>>();

            foreach (var role in Roles)
            {
                // Checking first makes reruns harmless; RoleExistsAsync normalizes the name, so a
                // stored role named "ADMIN" also counts as existing.
                if (!await roleManager.RoleExistsAsync(role))
                {
                    await roleManager.CreateAsync(new ApplicationRole(role));
                }
            }
        }

        public static async Task SeedRoleClaims(IServiceProvider serviceProvider)
        {
            var roleManager = serviceProvider.GetRequiredService<RoleManager<ApplicationRole>>();

            // Roles is a query over every stored role, so roles other than the three seeded ones
            // are visited too.
            var existingRoles = roleManager.Roles;
            foreach (var existing in existingRoles)
            {
                // Compares with upper-case literals because NormalizedName holds the normalized
                // form, for example "Admin" is stored as "ADMIN".
                if (existing.NormalizedName == "Admin".ToUpper()
                    || existing.NormalizedName == "LiveHost".ToUpper()
                    || existing.NormalizedName == "PortalUser".ToUpper())
                {
                    await roleManager.GetClaimsAsync(existing);
                }

                if (existing.NormalizedName == "Admin".ToUpper())
                {
                    await roleManager.GetClaimsAsync(existing);
                }
            }
        }

        public static async Task SeedUserAdmin(VALSANOContext dbContext, UserStore<ApplicationUser, ApplicationRole, VALSANOContext> userStore, string pword)
        {
            // Existence is checked by exact UserName only, so an account with the same email but
            // another user name would not stop creation.
            if (dbContext.Users.Any(o => o.UserName == "Admin.Support"))
            {
                return;
            }

            // Normalized fields and the security stamp are set by hand because the store writes
            // the entity as given, whereas UserManager would fill them itself.
            var user = new ApplicationUser
            {
                Email = "support@portal.example",
                NormalizedEmail = "support@portal.example".ToUpper(),
                UserName = "Admin.Support",
                NormalizedUserName = "Admin.Support".ToUpper(),
                EmailConfirmed = true,
                SecurityStamp = Guid.NewGuid().ToString("D"),
                LockoutEnabled = true,

            };
            // The hasher takes the user object, so the hash is made once the user exists; the
            // plain pword value itself is not stored.
            user.PasswordHash = new PasswordHasher<ApplicationUser>().HashPassword(user, pword);

            await userStore.CreateAsync(user);
            await dbContext.SaveChangesAsync();
        }

        public static async Task ApplyRolesToUserAdmin(VALSANOContext dbContext, UserStore<ApplicationUser, ApplicationRole, VALSANOContext> userStore, ApplicationUser user)
        {
            if (user == null)
            {
                return;
            }

            var userRoles = await userStore.GetRolesAsync(user);
            // GetRolesAsync returns role names as stored, so "Admin" matches the seeded name,
            // while AddToRoleAsync below takes the normalized form.
            if (!userRoles.Contains("Admin"))
            {
                // The store looks the role up by normalized name and throws if none is found, so
                // SeedRoles must have run before this.
                await userStore.AddToRoleAsync(user, "Admin".ToUpper());
            }

            await dbContext.SaveChangesAsync();
        }

        public static async Task SeedPortalUser(VALSANOContext dbContext, UserStore<ApplicationUser> userStore, string pword)
        {
            // Here the user name is the email address itself, so the check and the UserName field
            // use the same string.
            if (dbContext.Users.Any(o => o.UserName == "portal.user@portal.example"))
            {
                return;
            }

            var user = new ApplicationUser
            {
                Email = "portal.user@portal.example",
                NormalizedEmail = "portal.user@portal.example".ToUpper(),
                UserName = "portal.user@portal.example",
                NormalizedUserName = "portal.user@portal.example".ToUpper(),
                EmailConfirmed = true,
                SecurityStamp = Guid.NewGuid().ToString("D"),
                LockoutEnabled = true,

            };
            user.PasswordHash = new PasswordHasher<ApplicationUser>().HashPassword(user, pword);

            await userStore.CreateAsync(user);
            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Same pattern as ApplyRolesToUserAdmin, but for the PortalUser role. It takes the store
        /// typed with ApplicationRole, since the plain store looks roles up as IdentityRole, which
        /// this context does not map.
        /// </summary>
        public static async Task ApplyRolesToPortalUser(VALSANOContext dbContext, UserStore<ApplicationUser, ApplicationRole, VALSANOContext> userStore, ApplicationUser user)
        {
            if (user == null)
            {
                return;
            }

            var userRoles = await userStore.GetRolesAsync(user);
            if (!userRoles.Contains("PortalUser"))
            {
                await userStore.AddToRoleAsync(user, "PortalUser".ToUpper());
            }

            await dbContext.SaveChangesAsync();
        }
    }
}
