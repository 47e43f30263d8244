/*
 * Declares fixed rows for the region, country, sector, reason, company-type and activity-option
 * tables through EF Core HasData, so they become part of the model and are created with the
 * schema. With EnsureCreated at startup they are inserted only when the database is first created.
 * Seed must receive the ModelBuilder while the context's model is being built.
 */
using Data.Models.Entity;
using Microsoft.EntityFrameworkCore;

namespace Data.Models.Domain
{
    /// <summary>
    /// The lookup rows that ship with the schema; nothing in the program writes them.
    /// </summary>
    public static class LookupData
    {
        public static void Seed(ModelBuilder modelBuilder)
        {
            // Every HasData row needs its key set explicitly. Regions carry both an Id (1 to 6)
            // and an ExternalId (10 to 60), and countries refer to the ExternalId.
            modelBuilder.Entity<GlobalRegion>().HasData(
                new GlobalRegion { Id = 1, ExternalId = 10, Name = "Africa" },
                new GlobalRegion { Id = 2, ExternalId = 20, Name = "Asia" },
                new GlobalRegion { Id = 3, ExternalId = 30, Name = "Europe" },
                new GlobalRegion { Id = 4, ExternalId = 40, Name = "North America" },
                new GlobalRegion { Id = 5, ExternalId = 50, Name = "South America" },
                new GlobalRegion { Id = 6, ExternalId = 60, Name = "Oceania" });

            // GlobalRegionExternalId matches GlobalRegion.ExternalId, not Id: Kenya's 10 links it
            // to the region whose ExternalId is 10 and whose Id is 1.
            modelBuilder.Entity<Country>().HasData(
                new Country { Id = 1, GlobalRegionExternalId = 10, Name = "Kenya" },
                new Country { Id = 2, GlobalRegionExternalId = 10, Name = "Nigeria" },
                new Country { Id = 3, GlobalRegionExternalId = 20, Name = "India" },
                new Country { Id = 4, GlobalRegionExternalId = 20, Name = "Japan" },
                new Country { Id = 5, GlobalRegionExternalId = 30, Name = "Germany" },
                new Country { Id = 6, GlobalRegionExternalId = 30, Name = "France" },
                new Country { Id = 7, GlobalRegionExternalId = 40, Name = "Canada" },
                new Country { Id = 8, GlobalRegionExternalId = 40, Name = "Mexico" },
                new Country { Id = 9, GlobalRegionExternalId = 50, Name = "Brazil" },
                new Country { Id = 10, GlobalRegionExternalId = 60, Name = "Australia" });

            modelBuilder.Entity<Sector>().HasData(
                new Sector { Id = 1, Description = "Agriculture" },
                new Sector { Id = 2, Description = "Energy" },
                new Sector { Id = 3, Description = "Finance" },
                new Sector { Id = 4, Description = "Mining" },
                new Sector { Id = 5, Description = "Technology" });

            modelBuilder.Entity<Reason>().HasData(
                new Reason { Id = 1, Description = "Find partners" },
                new Reason { Id = 2, Description = "Market intelligence" },
                new Reason { Id = 3, Description = "Attend events" },
                new Reason { Id = 4, Description = "Trade opportunities" });

            // RegCompanyType keys are strings, so these ids are quoted.
            modelBuilder.Entity<RegCompanyType>().HasData(
                new RegCompanyType { Id = "1", Description = "Corporation" },
                new RegCompanyType { Id = "2", Description = "Partnership" },
                new RegCompanyType { Id = "3", Description = "Sole trader" },
                new RegCompanyType { Id = "4", Description = "Non-profit" });

            // Like regions, activity options carry a separate ExternalId (100 to 400) beside the
            // Id.
            modelBuilder.Entity<RegActivityOption>().HasData(
                new RegActivityOption { Id = 1, ExternalId = 100, Description = "Importer" },
                new RegActivityOption { Id = 2, ExternalId = 200, Description = "Exporter" },
                new RegActivityOption { Id = 3, ExternalId = 300, Description = "Investor" },
                new RegActivityOption { Id = 4, ExternalId = 400, Description = "Service provider" });
        }
    }
}
