/*
 * Sends one message built from StringEmailArgs through SmtpClient, reading the sender address,
 * delivery method and pickup folder from the system.net/mailSettings/smtp configuration section on
 * each call.
 */
using System;
using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Emails
{
    /// <summary>
    /// Sends through System.Net.Mail, from the sender and by the delivery that the site's
    /// mailSettings give.
    /// </summary>
    public class StringEmail : IStringEmail
    {
        public void SendStringEmail(StringEmailArgs args)
        {
            args = args ?? throw new ArgumentNullException(nameof(args));

            var settings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");

            // Both message and client are disposed when the send ends or throws.
            using (var message = new MailMessage { From = new MailAddress(settings.From), Subject = args.Subject, Body = args.Body, IsBodyHtml = args.IsHtml })
            using (var client = new SmtpClient { DeliveryMethod = settings.DeliveryMethod, PickupDirectoryLocation = settings.SpecifiedPickupDirectory.PickupDirectoryLocation })
            {
                // MailAddressCollection.Add parses each entry and throws FormatException on a
                // malformed address, so nothing is sent if any address is bad.
                foreach (var address in args.ToAddresses)
                {
                    message.To.Add(address);
                }

                client.Send(message);
            }
        }
    }
}
