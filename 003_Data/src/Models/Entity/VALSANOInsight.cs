using Common.Enums;
using Data.Models.Domain;
using System;
using System.Collections.Generic;

namespace Data.Models.Entity
{
    /// <summary>
    /// An insight: an article, or an uploaded file whose blob URI is kept in FileUri. CreatedBy is
    /// the user who wrote it.
    /// </summary>
    public class VALSANOInsight : Base
    {
        public Guid Id { get; set; }

        public VALSANOInsightTypes InsightType { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public bool IsFeatured { get; set; }

        public string FileUri { get; set; }

        public virtual ICollection<VALSANOInsightTag> Tags { get; set; } = new List<VALSANOInsightTag>();
    }
}
