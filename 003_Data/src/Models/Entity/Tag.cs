using Common.Enums;
using Data.Models.Domain;
using System;

namespace Data.Models.Entity
{
    /// <summary>
    /// A tag of a given type, with its short and long descriptions.
    /// </summary>
    public class Tag : Base
    {
        public Guid Id { get; set; }

        public TagTypes TagType { get; set; }

        public string TagShortDesc { get; set; }

        public string TagLongDesc { get; set; }
    }
}
