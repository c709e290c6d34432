/*
 * Carries the authenticator-app setup data for the configuration form, including a newly generated
 * secret to post back.
 */
namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    public class AppConfigurationFormModel : ConfigurationFormModel
    {
        public string ManualEntryKey { get; set; }

        public string QrCodeSetupImageUrl { get; set; }

        public bool PreviouslyConfigured { get; set; }

        public string NewSecretKey { get; set; }
    }
}
