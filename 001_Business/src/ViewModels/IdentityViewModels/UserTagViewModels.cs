using Common.Enums;
using System;

namespace Business.ViewModels.IdentityViewModels
{
    /// <summary>
    /// The tag a user picks: an existing tag by id, or a new one of this type when a short
    /// description is given.
    /// </summary>
    public class UserTagModel
    {
        public Guid TagId { get; set; }
        public TagTypes TagType { get; set; }
    }

    /// <summary>
    /// A user's tag.
    /// </summary>
    public class UserTagViewModel
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public Guid TagId { get; set; }
        public TagTypes TagType { get; set; }
        public string TagShortDesc { get; set; }
    }

    public class UserTagCreateViewModel : UserTagViewModel
    {
    }

    public class UserTagUpdateViewModel : UserTagViewModel
    {
    }
}
