/*
 * Delivers a text by email to an address made of the phone, "@" and carrierDomain, with an empty
 * subject and a plain-text body; RequiresDomain is true because that address cannot be formed
 * without the domain.
 */
using System.Collections.Generic;
using Zalrivel.Sitefinity.Utils.Emails;
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
using Zalrivel.Sitefinity.Utils.SMS.Interfaces;

namespace Zalrivel.Sitefinity.Utils.SMS
{
    /// <summary>
    /// Sends a text as an email to the carrier's gateway, PHONE@CARRIERDOMAIN.
    /// </summary>
    public class EmailTextSender : ITextSender
    {
        private readonly IStringEmail _stringEmail;

        public EmailTextSender(IStringEmail stringEmail)
        {
            _stringEmail = stringEmail;
        }

        public bool RequiresDomain => true;

        public void SendText(string phone, string carrierDomain, string text)
        {
            _stringEmail.SendStringEmail(new StringEmailArgs
            {
                Subject = "",
                Body = text,
                ToAddresses = new List<string> { phone + "@" + carrierDomain },
                IsHtml = false
            });
        }
    }
}
