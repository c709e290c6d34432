/*
 * Holds the posted app secret and whether the user chose to save it.
 */
namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    public class AuthenticatorAppConfiguration : ConfigurationBase
    {
        public string Token { get; set; }

        public bool DoSave { get; set; }
    }
}
