/*
 * Holds a user's phone number and carrier domain for text delivery.
 */
namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    public class SMSConfiguration : ConfigurationBase
    {
        public string Phone { get; set; }

        public string CarrierDomain { get; set; }
    }
}
