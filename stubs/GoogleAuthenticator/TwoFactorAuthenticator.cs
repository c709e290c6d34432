// Stand-in for the Google.Authenticator package, which no registry here serves: RFC 6238 time-based
// codes (HMAC-SHA1, 6 digits, 30-second steps) over keys written in RFC 4648 Base32, unpadded as
// key URIs have them.
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Google.Authenticator
{
    public class SetupCode
    {
        public string ManualEntryKey { get; set; }

        /// <summary>
        /// A link for a QR image whose "chl" query parameter holds the otpauth key URI.
        /// </summary>
        public string QrCodeSetupImageUrl { get; set; }
    }

    public class TwoFactorAuthenticator
    {
        private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public SetupCode GenerateSetupCode(string issuer, string accountTitleNoSpaces, byte[] accountSecretKey, int qrPixelsPerModule, bool generateQrCode)
        {
            var key = Base32Encode(accountSecretKey);
            var label = Uri.EscapeDataString(accountTitleNoSpaces);
            var uri = String.IsNullOrEmpty(issuer)
                ? "otpauth://totp/" + label + "?secret=" + key
                : "otpauth://totp/" + Uri.EscapeDataString(issuer) + ":" + label + "?secret=" + key + "&issuer=" + Uri.EscapeDataString(issuer);

            return new SetupCode
            {
                ManualEntryKey = key,
                QrCodeSetupImageUrl = generateQrCode ? "qr?cht=qr&chs=" + qrPixelsPerModule + "&chl=" + WebUtility.UrlEncode(uri) : null
            };
        }

        /// <summary>
        /// Accepts the code of the current time step, or of the step before or after it.
        /// </summary>
        public bool ValidateTwoFactorPIN(string accountSecretKey, string twoFactorCodeFromClient, bool secretIsBase32)
        {
            if (secretIsBase32)
            {
                throw new NotSupportedException("Only keys given as text are read here.");
            }

            var key = Encoding.UTF8.GetBytes(accountSecretKey);
            var step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
            return Enumerable.Range(-1, 3).Any(x => GetCode(key, step + x) == twoFactorCodeFromClient?.Trim());
        }

        private static string GetCode(byte[] key, long step)
        {
            var counter = BitConverter.GetBytes(step);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(counter);
            }

            using (var hmac = new HMACSHA1(key))
            {
                var hash = hmac.ComputeHash(counter);
                var offset = hash[hash.Length - 1] & 0x0F;
                var binary = (hash[offset] & 0x7F) << 24 | hash[offset + 1] << 16 | hash[offset + 2] << 8 | hash[offset + 3];
                return (binary % 1000000).ToString("D6");
            }
        }

        private static string Base32Encode(byte[] data)
        {
            var result = new StringBuilder();
            for (var bit = 0; bit < data.Length * 8; bit += 5)
            {
                var index = 0;
                for (var i = bit; i < bit + 5; i++)
                {
                    index = index << 1 | (i < data.Length * 8 ? data[i / 8] >> (7 - i % 8) & 1 : 0);
                }

                result.Append(Base32Alphabet[index]);
            }

            return result.ToString();
        }
    }
}
