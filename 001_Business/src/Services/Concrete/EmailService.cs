/*
 * Sends email through the SendGrid client in three ways: a single message, one message per
 * recipient, or a template message. It also reads email bodies from files under the application
 * base directory and exposes the configured dealership address. Each send returns only the HTTP
 * status code of SendGrid's response.
 */
using Business.Services.Abstract;
using Business.ViewModels;
using Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using SendGrid;
using SendGrid.Helpers.Mail;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Business.Services.Concrete
{
    /// <inheritdoc/>
    public class EmailService : IEmailService
    {
        private readonly SendGridClient _client;
        private readonly SmtpConfig _smtpConfig;

        public EmailService(IConfiguration configuration, IOptions<SmtpConfig> smtpConfig)
        {
            // The client is built once per service instance from the SendGrid:ApiKey and
            // SendGrid:Host configuration keys.
            _client = new SendGridClient(new SendGridClientOptions
            {
                ApiKey = configuration["SendGrid:ApiKey"],
                Host = configuration["SendGrid:Host"]
            });
            _smtpConfig = smtpConfig.Value;
        }

        /// <inheritdoc/>
        public string GetEmailContentFromFile(string fileName)
        {
            var path = Path.Combine(AppContext.BaseDirectory, fileName);
            // The file name is resolved against the application base directory, and a missing file
            // yields an empty string.
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        /// <inheritdoc/>
        public async Task<HttpStatusCode> SendEmailMessageViaSendGrid(EmailViewModel model)
        {
            // The same body is passed as both the plain-text and the HTML content.
            var message = MailHelper.CreateSingleEmail(new EmailAddress(model.EmailFrom), new EmailAddress(model.EmailTo),
                model.EmailSubject, model.EmailBody, model.EmailBody);
            return (await _client.SendEmailAsync(message)).StatusCode;
        }

        /// <inheritdoc/>
        public string GetDealershipEmail()
        {
            return _smtpConfig.DealershipSendToEmail;
        }

        /// <inheritdoc/>
        public async Task<HttpStatusCode> SendEmailCollectionToCollectionOfRecipientsViaSendGrid(EmailCollectionViewModel emailCollection)
        {
            // MailHelper pairs each recipient with the subject and the substitution set at the
            // same position, so the three lists are expected to line up one to one. The shared
            // body is again used for both text and HTML.
            var message = MailHelper.CreateMultipleEmailsToMultipleRecipients(new EmailAddress(emailCollection.EmailFrom),
                emailCollection.EmailTos.Select(e => new EmailAddress(e)).ToList(), emailCollection.EmailSubjects.ToList(),
                emailCollection.EmailBody, emailCollection.EmailBody, emailCollection.Substitutions.ToList());
            return (await _client.SendEmailAsync(message)).StatusCode;
        }

        /// <inheritdoc/>
        public async Task<HttpStatusCode> SendTemplateMessageViaSendGrid(TemplateEmailViewModel email)
        {
            // The template's Data is passed as the dynamic template data of one message to one
            // recipient.
            var message = MailHelper.CreateSingleTemplateEmail(new EmailAddress(email.From), new EmailAddress(email.To), email.TemplateId, email.Data);
            return (await _client.SendEmailAsync(message)).StatusCode;
        }
    }
}
