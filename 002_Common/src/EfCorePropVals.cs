/*
 * String and integer constants for configuring Entity Framework Core models on SQL Server: an
 * annotation key, column type names, default-value SQL and two length limits.
 */
namespace Common
{
    public static class EfCorePropVals
    {
        /// <summary>
        /// Annotation key EF Core uses for the SQL Server value generation strategy, such as
        /// identity columns.
        /// </summary>
        public const string SqlServerIntegerAutoInc = "SqlServer:ValueGenerationStrategy";

        public const string SqlServerColumnTypeDateTime = "datetime";
        public const string SqlServerColumnTypeMoney = "decimal(10,2)";
        public const string SqlServerColumnTypePercentage = "decimal(6,2)";
        public const string SqlServerColumnTypeVarChar = "varchar";
        public const string SqlServerColumnTypeGoogleMapCoordinate = "float";
        public const string SqlServerColumnTypeDecimal_10_4 = "decimal(10,4)";

        /// <summary>
        /// SQL expressions used as column defaults: the current date-time and a new GUID.
        /// </summary>
        public const string SqlServerDefaultDateTime = "getdate()";
        public const string SqlServerDefaultAutoNewGuid = "(newid())";

        /// <summary>
        /// Maximum string lengths used for the client partner group lookup columns.
        /// </summary>
        public const int ClientPartnerGroupLookupShortLength = 50;
        public const int ClientPartnerGroupLookupLongLength = 100;
    }
}
