namespace Data.Models.Entity
{
    /// <summary>
    /// A world region; countries join it through GlobalRegionExternalId to ExternalId.
    /// </summary>
    public class GlobalRegion
    {
        public int Id { get; set; }
        public int ExternalId { get; set; }
        public string Name { get; set; }
    }

    public class Country
    {
        public int Id { get; set; }
        public int GlobalRegionExternalId { get; set; }
        public string Name { get; set; }
    }

    public class Sector
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A reason to join, picked at sign-up.
    /// </summary>
    public class Reason
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }

    public class RegCompanyType
    {
        public string Id { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// An activity a registering company takes part in.
    /// </summary>
    public class RegActivityOption
    {
        public int Id { get; set; }
        public int ExternalId { get; set; }
        public string Description { get; set; }
    }
}
