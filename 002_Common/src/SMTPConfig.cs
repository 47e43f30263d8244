/*
 * Settings for an SMTP mail server: host, credentials and port, plus one destination address; Port
 * is 0 unless set.
 */
namespace Common
{
    public class SmtpConfig
    {
        public string Server { get; set; }
        public string User { get; set; }
        public string Pass { get; set; }
        public int Port { get; set; }

        public string DealershipSendToEmail { get; set; }
    }

    
}
