/*
 * Turns the t value from the MFA URLs back into a UserInfoToken and checks its expiry. Parsing
 * undoes the login handler's steps: Base64 decode, MachineKey unprotect under the UserId purpose,
 * UTF-8 decode, then JSON decode.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web.Security;
using Zalrivel.MultifactorAuthentication.Business.Settings;
using Zalrivel.MultifactorAuthentication.Business.Status.Interfaces;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Status
{
    public class TokenParser : ITokenParser
    {
        private readonly IJsonProvider _jsonProvider;

        public TokenParser(IJsonProvider jsonProvider)
        {
            _jsonProvider = jsonProvider;
        }

        /// <summary>
        /// Returns null for a token that can't be read, which ValidateToken refuses.
        /// </summary>
        public UserInfoToken ParseToken(string token)
        {
            try
            {
                var tokenBytes = Convert.FromBase64String(token);
                var tokenJsonBytes = MachineKey.Unprotect(tokenBytes, ProtectionPurposes.UserId);
                var tokenJson = Encoding.UTF8.GetString(tokenJsonBytes);
                return _jsonProvider.Decode<UserInfoToken>(tokenJson);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is CryptographicException)
            {
                // A null string, bad Base64 and data failing the MachineKey check all end here
                // instead of throwing.
                return null;
            }
        }

        public bool ValidateToken(UserInfoToken token)
        {
            // A token is refused from the instant ExpirationUtc is reached, compared in UTC.
            return token != null && token.ExpirationUtc > DateTime.UtcNow;
        }
    }
}
