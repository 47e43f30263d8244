/*
 * Holds the recipient, subject, body and sender of a single email.
 */
namespace Business.ViewModels
{
    public class EmailViewModel
    {
        public string EmailTo { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBody { get; set; }
        public string EmailFrom { get; set; }
    }
}
