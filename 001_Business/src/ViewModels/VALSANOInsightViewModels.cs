using Common.Enums;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;

namespace Business.ViewModels
{
    /// <summary>
    /// A new insight, posted as a form; File is the upload of a file-upload insight.
    /// </summary>
    public class VALSANOInsightCreateViewModel
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public List<Guid> Tags { get; set; } = new List<Guid>();
        public bool IsFeatured { get; set; }
        public IFormFile File { get; set; }
    }

    /// <summary>
    /// Changes to an insight; a File replaces the stored one.
    /// </summary>
    public class VALSANOInsightUpdateViewModel : VALSANOInsightCreateViewModel
    {
        public Guid Id { get; set; }
    }

    public class VALSANOInsightViewModel
    {
        public Guid Id { get; set; }
        public VALSANOInsightTypes InsightType { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public bool IsFeatured { get; set; }
        public string FileUri { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public List<TagViewModel> Tags { get; set; }
    }

    /// <summary>
    /// Words the title and the content must hold; an empty one matches any.
    /// </summary>
    public class VALSANOInsightFilterViewModel
    {
        public string Title { get; set; }
        public string Content { get; set; }
    }
}
