/*
 * Builds authenticator-app setup data for an account and checks the pins that app produces.
 * GenerateSetupCode asks the Google.Authenticator library for a setup code, takes the payload out
 * of the library's image URL, and draws its own QR code from it with QRCoder. The QR code is
 * returned as an inline PNG data URI beside the manual entry key. ValidatePin hands the same
 * secret string back to the library, so a pin only matches if the key given here is the key used
 * at setup.
 */
using Zalrivel.MultifactorAuthentication.Business.AuthenticatorApp.Interfaces;
using Google.Authenticator;
using QRCoder;
using System;
using System.Text;
using System.Web;

namespace Zalrivel.MultifactorAuthentication.Business.AuthenticatorApp
{
    public class GASAuthenticator : IAuthenticatorApp
    {
        /// <summary>
        /// Injected dependencies that are kept for the life of the instance and shared by every
        /// call.
        /// </summary>
        private readonly TwoFactorAuthenticator _authenticator;
        private readonly QRCodeGenerator _qrCodeGenerator;

        public GASAuthenticator(
            TwoFactorAuthenticator authenticator,
            QRCodeGenerator qrCodeGenerator)
        {
            _authenticator = authenticator;
            _qrCodeGenerator = qrCodeGenerator;
        }

        public AuthenticatorAppResult GenerateSetupCode(string accountName, string secretKey, int qrWidth, int qrHeight)
        {
            // The library takes the secret as raw bytes here, so the key string is turned into its
            // UTF-8 bytes.
            var keyBytes = Encoding.UTF8.GetBytes(secretKey);

            var result = _authenticator.GenerateSetupCode("", accountName, keyBytes, 3, true);

            // Only the payload in the library's URL is kept; the image itself is drawn again
            // locally below.
            var qrCodeImageUrl = GetQrUrl(result);

            // Error correction level Q lets the code still be read when part of the image is
            // damaged.
            var qrCode = _qrCodeGenerator.CreateQrCode(qrCodeImageUrl, QRCodeGenerator.ECCLevel.Q);
            // GetGraphic(5) draws each QR module as 5 pixels, and the result comes back as base64
            // text.
            var qrCodeImage = new Base64QRCode(qrCode).GetGraphic(5);

            // The data URI prefix lets the result go straight into an img src without a second
            // request.
            var setupInfo = new AuthenticatorAppResult()
            {
                ManualEntryKey = result.ManualEntryKey,
                QrCodeSetupImageUrl = "data:image/png;base64," + qrCodeImage
            };

            return setupInfo;
        }

        public bool ValidatePin(string secretKey, string pin)
        {
            return _authenticator.ValidateTwoFactorPIN(secretKey, pin, false);
        }

        private string GetQrUrl(SetupCode result)
        {
            if (String.IsNullOrWhiteSpace(result.QrCodeSetupImageUrl))
            {
                return "";
            }

            var indexOfQuestionMark = result.QrCodeSetupImageUrl.IndexOf('?');

            if (indexOfQuestionMark > -1)
            {
                var query = result.QrCodeSetupImageUrl.Substring(indexOfQuestionMark + 1);
                var qrCodeImageData = HttpUtility.ParseQueryString(query);
                // When the query has no chl key, the NameValueCollection indexer returns null
                // rather than an empty string.
                return qrCodeImageData["chl"];
            }

            return "";
        }
    }
}
