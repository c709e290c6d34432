/*
 * The multifactor methods on offer: authenticator app, text message, or email.
 */
namespace Zalrivel.MultifactorAuthentication.Business.Settings
{
    public enum MultifactorModes
    {
        App,
        SMS,
        Email
    }
}
