/*
 * Extension methods that read claims from a ClaimsPrincipal and turn them into typed values; the
 * parsing readers return null rather than throwing when a claim is missing, empty or malformed.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace ApiCore.Extensions
{
    public static class IdentityExtensions
    {
        /// <summary>
        /// Reads the first groupId claim as an int, so "3" gives 3 while "abc" gives null.
        /// </summary>
        public static int? GetRoleType(this ClaimsPrincipal principal)
        {
            string userType = principal.FindFirst("groupId")?.Value;
            if (string.IsNullOrEmpty(userType)) return null;
            int userTypeValue;
            if (int.TryParse(userType, out userTypeValue)) return userTypeValue;
            return null;
        }
        public static string GetCurrentUserId(this ClaimsPrincipal principal)
        {
            // Uses the standard name identifier claim type, the same value as
            // ClaimTypes.NameIdentifier, and yields null when absent.
            string userId = principal.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier")?.Value;
            return userId;
        }
        public static ICollection<string> GetRoles(this ClaimsPrincipal principal)
        {
            List<string> list= new List<string>();
            // Collects every role claim value in claim order and returns an empty list, never
            // null, when there are none.
            foreach (Claim role in principal.FindAll("http://schemas.microsoft.com/ws/2008/06/identity/claims/role")) {
                list.Add(role.Value);
            }
            return list;
        }
        /// <summary>
        /// Reads the first clientRef claim as a Guid, null if it does not parse.
        /// </summary>
        public static Guid? GetClientId(this ClaimsPrincipal principal)
        {
            string clientId = principal.FindFirst("clientRef")?.Value;
            if (string.IsNullOrEmpty(clientId)) return null;
            Guid clientIdValue;
            if (Guid.TryParse(clientId, out clientIdValue)) return clientIdValue;
            return null;
        }
    }
}
