/*
 * Describes a templated email: sender, recipient, template id and the key-value data that fills
 * the template.
 */
using System.Collections.Generic;

namespace Business.ViewModels
{
    public class TemplateEmailViewModel
    {
        public string From { get; set; }
        public string To { get; set; }
        public string TemplateId { get; set; }
        public Dictionary<string, string> Data { get; set; }
    }
}
