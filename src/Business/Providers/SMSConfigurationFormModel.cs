/*
 * Form data for SMS setup: the saved phone and carrier domain, plus a text sender instance.
 */
using Zalrivel.Sitefinity.Utils.SMS.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    public class SMSConfigurationFormModel : ConfigurationFormModel
    {
        public string Phone { get; set; }

        public string CarrierDomain { get; set; }

        public ITextSender TextSender { get; set; }
    }
}
