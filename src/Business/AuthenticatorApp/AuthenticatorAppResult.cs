/*
 * Holds what a user needs to register a secret with an authenticator app: a key to type in by
 * hand, or a QR image to scan.
 */
namespace Zalrivel.MultifactorAuthentication.Business.AuthenticatorApp
{
    public class AuthenticatorAppResult
    {
        public string ManualEntryKey { get; set; }
        public string QrCodeSetupImageUrl { get; set; }
    }
}
