/*
 * Minimal pair of a Guid id and description text.
 */
using System;

namespace Common.Models
{
    public class StubViewModel
    {
        public Guid Id { get; set; }
        public string Desc { get; set; }
    }
}
