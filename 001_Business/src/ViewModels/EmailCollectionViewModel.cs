/*
 * Holds one sender and one body for a batch of emails, with collections of recipients, subjects
 * and string-to-string substitution maps.
 */
using System.Collections.Generic;

namespace Business.ViewModels
{
    public class EmailCollectionViewModel
    {
        public string EmailFrom { get; set; }
        public ICollection<string> EmailTos { get; set; }
        public ICollection<string> EmailSubjects { get; set; }
        public string EmailBody { get; set; }

        public ICollection<Dictionary<string, string>> Substitutions { get; set; }
    }
}
