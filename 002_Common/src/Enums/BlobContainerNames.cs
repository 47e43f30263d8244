/*
 * Enum of blob containers; each member's Description attribute holds the container name, read
 * through the Description extension.
 */
using System.ComponentModel;

namespace Common.Enums
{
    public enum BlobContainerNames
    {
        [Description("insight-files")]
        InsightFiles = 10,

        [Description("insight-images")]
        InsightImages = 20,

        [Description("rss-feeds")]
        RssFeeds = 30,

        [Description("event-images")]
        EventImages = 40,
    }
}
