/*
 * Text values for allow and deny claims; these are static fields, not constants, so they can be
 * reassigned.
 */
namespace Common.SecurityItems
{
    public static class UserClaimValues
    {
        public static string Allow = "allow";
        public static string Deny = "deny";
    }
}
