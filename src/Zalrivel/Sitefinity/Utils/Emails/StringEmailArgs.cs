/*
 * Plain data for one email; StringEmail adds each ToAddresses entry as a recipient.
 */
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.Emails
{
    public class StringEmailArgs
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public IList<string> ToAddresses { get; set; }
        public bool IsHtml { get; set; }
    }
}
