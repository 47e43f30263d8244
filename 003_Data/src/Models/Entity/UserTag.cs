using Data.Models.Domain;
using System;

namespace Data.Models.Entity
{
    /// <summary>
    /// A tag chosen by a user.
    /// </summary>
    public class UserTag : Base
    {
        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public Guid TagId { get; set; }

        public virtual Tag Tag { get; set; }
    }
}
