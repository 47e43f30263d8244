/*
 * Carries a distance lookup result: the value, its unit and the city matched for each zip code.
 */
namespace Business.ViewModels
{
    public class DistanceModel
    {
        public double Distance { get; set; }
        public string Unit { get; set; }
        public string SourceAssociateCity { get; set; }
        public string DestinationAssociateCity { get; set; }
    }
}
