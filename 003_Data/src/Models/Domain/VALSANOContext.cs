/*
 * Entity Framework context that combines the ASP.NET Identity tables, with string keys and the
 * ApplicationUser and ApplicationRole types, with sets for tokens, tags, insights, lookup lists,
 * currencies and events. The options constructor receives the configuration and an HTTP context
 * accessor, which it keeps in a field. Model building first applies the Identity setup, then the
 * UserToken relationship, then hands the builder to LookupData.Seed.
 */
using Data.Models;
using Data.Models.Entity;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace Data.Models.Domain
{
    public class VALSANOContext : IdentityDbContext<ApplicationUser, ApplicationRole, string>
    {
        public virtual DbSet<UserToken> UserToken { get; set; }
        public virtual DbSet<Tag> Tag { get; set; }
        public virtual DbSet<UserTag> UserTag { get; set; }
        public virtual DbSet<VALSANOInsight> VALSANOInsight { get; set; }
        public virtual DbSet<VALSANOInsightTag> VALSANOInsightTag { get; set; }
        public virtual DbSet<GlobalRegion> GlobalRegions { get; set; }
        public virtual DbSet<Country> Countries { get; set; }
        public virtual DbSet<Sector> Sectors { get; set; }
        public virtual DbSet<Reason> Reasons { get; set; }
        public virtual DbSet<RegCompanyType> RegCompanyTypes { get; set; }
        public virtual DbSet<RegActivityOption> RegActivityOptions { get; set; }
        public virtual DbSet<Currency> Currency { get; set; }
        public virtual DbSet<Event> Events { get; set; }
        public virtual DbSet<EventUser> EventUsers { get; set; }

        private readonly IHttpContextAccessor _httpContextAccessor;

        public VALSANOContext()
        {
        }

        public VALSANOContext(DbContextOptions<VALSANOContext> options, IHttpContextAccessor httpContextAccessor) : base(options)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The Identity model is configured first so that the settings below are applied on top
            // of it rather than overwritten by it.
            base.OnModelCreating(modelBuilder);

            modelBuilder.HasAnnotation("ProductVersion", "2.2.1-servicing-10035");

            modelBuilder.Entity<UserToken>(entity =>
            {
                // Each token belongs to one user through UserId, with ApplicationUser.UserToken as
                // the inverse collection; deleting a user deletes all of that user's tokens.
                entity.HasOne(uc => uc.User)
                    .WithMany(c => c.UserToken)
                    .HasForeignKey(uc => uc.UserId)
                    .OnDelete(DeleteBehavior.Cascade);
            });

            // Runs last, after all entity configuration above.
            LookupData.Seed(modelBuilder);
        }
    }
}
