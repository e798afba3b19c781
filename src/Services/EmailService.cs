/*
 * Sends one HTML message through System.Net.Mail, reading the server, sender and optional login
 * from the Smtp configuration section on every call.
 */
using System.Net;
using System.Net.Mail;

namespace BriviTro
{
    public interface IEmailService
    {
        Task SendAsync(string to, string subject, string htmlBody);
    }

    // One HTML mail to one recipient over the SMTP server of the "Smtp" settings; no recipient, no mail.
    public class SmtpEmailService : IEmailService
    {
        private readonly IConfiguration configuration;

        public SmtpEmailService(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public async Task SendAsync(string to, string subject, string htmlBody)
        {
            if (string.IsNullOrWhiteSpace(to)) return;

            var smtp = configuration.GetSection("Smtp");
            using var message = new MailMessage(smtp["From"], to, subject, htmlBody) { IsBodyHtml = true };
            // Port falls back to 25 and EnableSsl to false when they are not configured.
            using var client = new SmtpClient(smtp["Host"], smtp.GetValue("Port", 25)) { EnableSsl = smtp.GetValue("EnableSsl", false) };
            // Credentials are set only when UserName is present; otherwise none are assigned to
            // the client.
            if (!string.IsNullOrEmpty(smtp["UserName"]))
                client.Credentials = new NetworkCredential(smtp["UserName"], smtp["Password"]);

            await client.SendMailAsync(message);
        }
    }
}
