/*
 * Holds the names of two CORS policies as string constants.
 */
namespace Common.SecurityItems
{
    public static class SecurityPolicy
    {
        public const string SiteCorsPolicy = "SiteCors";
        public const string CoreCorsPolicy = "CoreCors";
    }
}
