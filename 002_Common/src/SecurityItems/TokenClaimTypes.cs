/*
 * Holds two claim type strings, groupId and clientRef, as constants.
 */
namespace Common.SecurityItems
{
    public static class TokenClaimTypes
    {
        public const string UserGroupId = "groupId";
        public const string ClientRef = "clientRef";
    }
}
