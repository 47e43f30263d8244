using Business.ViewModels;
using System.Net;
using System.Threading.Tasks;

namespace Business.Services.Abstract
{
    /// <summary>
    /// Service to provide easy send transactional emails or email templates to users.
    /// </summary>
    public interface IEmailService
    {
        /// <summary>
        /// Method to search the file path in the system and return its content.
        /// </summary>
        /// <param name="fileName">The file name that will be searched.</param>
        /// <returns>The file content.</returns>
        string GetEmailContentFromFile(string fileName);

        /// <summary>
        /// Method to send transactional emails to a user.
        /// </summary>
        /// <param name="model">Data email model.</param>
        /// <returns>Task with the HTTP status code of the send operation.</returns>
        Task<HttpStatusCode> SendEmailMessageViaSendGrid(EmailViewModel model);

        /// <summary>
        /// Method to return the email configured or the Dealership Email. 
        /// </summary>
        /// <returns>The email for contact</returns>
        string GetDealershipEmail();

        /// <summary>
        /// Method to send transactional email collection to a collection of users.
        /// </summary>
        /// <param name="emailCollection">Email collection model.</param>
        /// <returns>Task with the HTTP status code of the send operation.</returns>
        Task<HttpStatusCode> SendEmailCollectionToCollectionOfRecipientsViaSendGrid(EmailCollectionViewModel emailCollection);

        /// <summary>
        /// Method to send email templates to a user.
        /// </summary>
        /// <param name="email">Data email template model.</param>
        /// <returns>Task with the HTTP status code of the send operation.</returns>
        Task<HttpStatusCode> SendTemplateMessageViaSendGrid(TemplateEmailViewModel email);
    }
}
