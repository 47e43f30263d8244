/*
 * Audit fields recording who created and last modified a record, and when.
 */
using System;

namespace Data.Models.Domain
{
    public class Base
    {
        public Guid CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        public Guid? ModifiedBy { get; set; }

        public DateTime? ModifiedOn { get; set; }
    }
}
