namespace Common.SecurityItems
{
    /// <summary>
    /// Account seeded as administrator; these constants must match whatever creates or signs in the
    /// account. Its password is the setting DefaultAdminUser:Pword.
    /// </summary>
    public static class DefaultAdminUser
    {
        public const string Email = "support@portal.example";
        public const string UserName = "Admin.Support";
    }
}
