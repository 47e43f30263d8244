/*
 * Holds the three role names as string constants, each equal to its field name.
 */
namespace Common.SecurityItems
{
    public static class RoleNames
    {
        public const string Admin = "Admin";
        public const string LiveHost = "LiveHost";
        public const string PortalUser = "PortalUser";
    }
}
