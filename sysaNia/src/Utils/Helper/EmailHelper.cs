using System.Net.Mail;

namespace sysaNia.Utils.Helper
{
    /// <summary>
    /// Sends mail over SMTP to the server that the SYSANIA_SMTP_HOST and SYSANIA_SMTP_PORT settings
    /// name, from the SYSANIA_SMTP_FROM address.
    /// </summary>
    public static class EmailHelper
    {
        public static void Send(string to, string subject, string body)
        {
            string host = Environment.GetEnvironmentVariable("SYSANIA_SMTP_HOST") ?? "smtp.prirolia.example";
            int port = int.Parse(Environment.GetEnvironmentVariable("SYSANIA_SMTP_PORT") ?? "25");
            string from = Environment.GetEnvironmentVariable("SYSANIA_SMTP_FROM") ?? "noreply@prirolia.example";

            using SmtpClient client = new SmtpClient(host, port);
            client.Send(new MailMessage(from, to, subject, body));
        }
    }
}
