/*
 * Holds two token policy names whose values are phrases containing spaces.
 */
namespace Common.SecurityItems
{
    public static class TokenPolicyTypes
    {
        public const string Sadmin = "Super Administrator";
        public const string PortalUser = "Portal User plus Super Admin";
    }
}
