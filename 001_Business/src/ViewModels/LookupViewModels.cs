/*
 * Plain data shapes for lookup values (sectors, reasons, countries and currencies); the currency
 * create shape has no Id.
 */
namespace Business.ViewModels
{
    /// <summary>
    /// SectorModel and SectorViewModel have the same fields.
    /// </summary>
    public class SectorModel
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }

    public class SectorViewModel
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }

    public class ReasonModel
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A country with the id of its region.
    /// </summary>
    public class CountryViewModel
    {
        public int Id { get; set; }
        public int RegionId { get; set; }
        public string Name { get; set; }
    }

    public class CurrencyViewModel
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
    }

    public class CurrencyCreateViewModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
    }
}
