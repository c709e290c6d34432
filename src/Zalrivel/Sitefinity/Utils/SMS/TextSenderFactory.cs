/*
 * Returns a new EmailTextSender on each call, all sharing the one IStringEmail given to the
 * constructor, so texts go out as email.
 */
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
using Zalrivel.Sitefinity.Utils.SMS.Interfaces;

namespace Zalrivel.Sitefinity.Utils.SMS
{
    public class TextSenderFactory : ITextSenderFactory
    {
        private readonly IStringEmail _stringEmail;

        public TextSenderFactory(IStringEmail stringEmail)
        {
            _stringEmail = stringEmail;
        }

        public ITextSender CreateTextSender()
        {
            return new EmailTextSender(_stringEmail);
        }
    }
}
