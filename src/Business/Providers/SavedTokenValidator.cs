/*
 * Decides whether an entered code matches the token saved in a user's record and whether that
 * token's expiry time has not yet passed.
 */
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Zalrivel.MultifactorAuthentication.Data.Entities;
using System;

namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    public class SavedTokenValidator : ISavedTokenValidator
    {
        /// <summary>
        /// Returns true if the token is verified.
        /// A new token must be set before the user attempts to log in.
        /// </summary>
        public bool ValidateToken(UserData userData, string userToken)
        {
            if (userData == null)
            {
                throw new ArgumentNullException(nameof(userData));
            }

            // A blank code throws instead of returning false, so callers must check it or catch
            // the exception.
            if (String.IsNullOrWhiteSpace(userToken))
            {
                throw new ArgumentNullException(nameof(userToken));
            }

            userToken = userToken.Trim();

            var now = DateTime.Now;
            // A missing expiry counts as expired; the comparison is strict, so a code entered
            // exactly at the expiry instant still passes.
            bool expired = userData.VerificationTokenExpiration == null || now > userData.VerificationTokenExpiration.Value;

            string validationToken = String.IsNullOrWhiteSpace(userData.VerificationToken) ? "" : userData.VerificationToken.Trim();

            // The match is exact and case-sensitive after trimming both sides; a blank saved token
            // becomes "" and can never equal the non-blank input.
            return !expired && userToken == validationToken;
        }
    }
}
