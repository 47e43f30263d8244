using Common.Enums;
using System;

namespace Business.ViewModels
{
    /// <summary>
    /// A tag as created or updated; Id names the tag to update.
    /// </summary>
    public class TagModel
    {
        public Guid Id { get; set; }
        public TagTypes TagType { get; set; }
        public string TagShortDesc { get; set; }
        public string TagLongDesc { get; set; }
    }

    public class TagViewModel
    {
        public Guid Id { get; set; }
        public TagTypes TagType { get; set; }
        public string TagShortDesc { get; set; }
        public string TagLongDesc { get; set; }
    }
}
