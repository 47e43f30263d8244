/*
 * Moves the database schema forward by removing the job-role link from AspNetUsers and dropping a
 * set of tables outright. Each call on the migration builder queues one schema operation, and the
 * operations run in the order they are written. The constraint from AspNetUsers to JobRoleLookup
 * goes first, then tables follow, and the index and column on AspNetUsers come last. Dropped
 * tables lose their rows with them.
 */
using System;
using Data.Models.Domain;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Data.Migrations
{
    [DbContext(typeof(VALSANOContext))]
    [Migration("20220127082209_RefactorEntity")]
    public partial class RefactorEntity : Migration
    {
        /// <summary>
        /// EF Core calls Up when this migration is applied. The order of calls is the whole
        /// contract here: a table can only be dropped once no remaining foreign key points at it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Removing this constraint first is what lets JobRoleLookup be dropped below while the
            // JobRoleLookupId column still exists on AspNetUsers. With the constraint in place,
            // that table drop would be rejected.
            migrationBuilder.DropForeignKey(
                name: "FK_AspNetUsers_JobRoleLookup_JobRoleLookupId",
                table: "AspNetUsers");

            migrationBuilder.DropTable(
                name: "EventUsers");

            migrationBuilder.DropTable(
                name: "JobRoleLookup");

            migrationBuilder.DropTable(
                name: "MacroDataComDescriptions");

            migrationBuilder.DropTable(
                name: "MacroDataPoints");

            migrationBuilder.DropTable(
                name: "MacroDataSavedQueries");

            migrationBuilder.DropTable(
                name: "MacroDataUploads");

            migrationBuilder.DropTable(
                name: "NewsFeedSourceSectorSubs");

            migrationBuilder.DropTable(
                name: "VALSANOInsightFile");

            migrationBuilder.DropTable(
                name: "VALSANOInsightTag");

            migrationBuilder.DropTable(
                name: "RegCompanyTypes");

            migrationBuilder.DropTable(
                name: "UserCountry");

            migrationBuilder.DropTable(
                name: "UserGlobalRegions");

            migrationBuilder.DropTable(
                name: "UserLoginLogs");

            migrationBuilder.DropTable(
                name: "UserReasons");

            migrationBuilder.DropTable(
                name: "UserRegActivities");

            migrationBuilder.DropTable(
                name: "UserSectors");

            migrationBuilder.DropTable(
                name: "UserSectorSubs");

            migrationBuilder.DropTable(
                name: "UserTag");

            // Events, MacroData lookups, NewsFeedSources, VALSANOInsight, Reasons, SectorSubs and
            // Tag come after their dependent link tables above.
            migrationBuilder.DropTable(
                name: "Events");

            migrationBuilder.DropTable(
                name: "MacroDataSources");

            migrationBuilder.DropTable(
                name: "MacroDataTypes");

            migrationBuilder.DropTable(
                name: "MacroDataUploadSummaries");

            migrationBuilder.DropTable(
                name: "NewsFeedSources");

            migrationBuilder.DropTable(
                name: "VALSANOInsight");

            migrationBuilder.DropTable(
                name: "Reasons");

            migrationBuilder.DropTable(
                name: "RegActivityOptions");

            migrationBuilder.DropTable(
                name: "SectorSubs");

            migrationBuilder.DropTable(
                name: "Tag");

            // Countries, Currency, TimeZone, Sectors and GlobalRegions come last among the tables,
            // after every other table this method drops.
            migrationBuilder.DropTable(
                name: "Countries");

            migrationBuilder.DropTable(
                name: "Currency");

            migrationBuilder.DropTable(
                name: "TimeZone");

            migrationBuilder.DropTable(
                name: "Sectors");

            migrationBuilder.DropTable(
                name: "GlobalRegions");

            // The index on JobRoleLookupId has to go before the column itself, because many
            // providers refuse to drop a column that an index still covers.
            migrationBuilder.DropIndex(
                name: "IX_AspNetUsers_JobRoleLookupId",
                table: "AspNetUsers");

            // AspNetUsers rows stay in place; only each user's JobRoleLookupId value is lost.
            migrationBuilder.DropColumn(
                name: "JobRoleLookupId",
                table: "AspNetUsers");
        }
    }
}
