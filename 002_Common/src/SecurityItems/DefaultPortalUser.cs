namespace Common.SecurityItems
{
    /// <summary>
    /// Default portal account; its user name is the same string as its email. Its password is the
    /// setting DefaultPortalUser:Pword.
    /// </summary>
    public static class DefaultPortalUser
    {
        public const string Email = "portal.user@portal.example";
        public const string UserName = "portal.user@portal.example";
    }
}
