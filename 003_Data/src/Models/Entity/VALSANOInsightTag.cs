using System;

namespace Data.Models.Entity
{
    /// <summary>
    /// Links an insight to one of its tags.
    /// </summary>
    public class VALSANOInsightTag
    {
        public Guid Id { get; set; }

        public Guid VALSANOInsightId { get; set; }

        public virtual VALSANOInsight VALSANOInsight { get; set; }

        public Guid TagId { get; set; }

        public virtual Tag Tag { get; set; }
    }
}
