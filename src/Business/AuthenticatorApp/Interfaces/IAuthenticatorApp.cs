/*
 * Contract for preparing an account's authenticator-app setup and checking the pins the app shows.
 */
namespace Zalrivel.MultifactorAuthentication.Business.AuthenticatorApp.Interfaces
{
    public interface IAuthenticatorApp
    {
        AuthenticatorAppResult GenerateSetupCode(string accountName, string secretKey, int qrWidth, int qrHeight);
        bool ValidatePin(string secretKey, string pin);
    }
}
