/*
 * Lists the tag kinds by fixed integer value, each with a Description attribute holding its label
 * text; None is zero.
 */
using System.ComponentModel;

namespace Common.Enums
{
    public enum TagTypes
    {
        [Description("None")]
        None = 0,
        [Description("VALSANO Insight")]
        VALSANOInsight = 1,
        [Description("Topic")]
        Topic = 2,
        [Description("Country")]
        Country = 3,
        [Description("Region")]
        Region = 4,
        [Description("Sector")]
        Sector = 5,
        [Description("Format")]
        Format = 6
    }
}
