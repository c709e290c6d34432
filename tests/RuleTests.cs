/*
 * Checks the rules beneath the providers one service at a time, with each service taken from the
 * module's container. They cover saved-token checks, token generation, settings read from the test
 * config, encryption of user data, authenticator codes, the remember-device cookie, the Step1
 * token and provider ordering. A local settings class stands in where a zero day count is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using Xunit;
using Zalrivel.MultifactorAuthentication.Business.AuthenticatorApp.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Providers;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Settings;
using Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Status;
using Zalrivel.MultifactorAuthentication.Business.Status.Interfaces;
using Zalrivel.MultifactorAuthentication.Data.Encryption.Interfaces;
using Zalrivel.MultifactorAuthentication.Data.Entities;
using Zalrivel.Sitefinity.Utils.Encryption.Interfaces;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Tests
{
    public class RuleTests
    {
        [Fact]
        public void SavedTokenIsAcceptedTrimmedAndOnlyWhileItLasts()
        {
            var validator = Site.Get<ISavedTokenValidator>();
            // Both the stored token and the entered one are trimmed before comparing, so " 123456
            // " matches "123456 ".
            var userData = new UserData { VerificationToken = " 123456 ", VerificationTokenExpiration = DateTime.Now.AddMinutes(1) };

            Assert.True(validator.ValidateToken(userData, "123456 "));
            Assert.False(validator.ValidateToken(userData, "123457"));
            // Input that is only whitespace throws instead of returning false.
            Assert.Throws<ArgumentNullException>(() => validator.ValidateToken(userData, " "));
            userData.VerificationTokenExpiration = DateTime.Now.AddSeconds(-1);
            Assert.False(validator.ValidateToken(userData, "123456"));
            // No expiry counts as expired.
            userData.VerificationTokenExpiration = null;
            Assert.False(validator.ValidateToken(userData, "123456"));
        }

        [Fact]
        public void ValidationTokensAreSixRandomDigits()
        {
            // Twenty tokens must all be six digits and must not all be the same.
            var tokens = Enumerable.Range(0, 20).Select(x => Site.Get<IValidationTokenGenerator>().GenerateToken()).ToList();

            Assert.All(tokens, x => Assert.Matches("^[0-9]{6}$", x));
            Assert.True(tokens.Distinct().Count() > 1);
        }

        [Fact]
        public void SettingsReadModesAndListsFromAppSettings()
        {
            var settings = Site.Get<IAppSettings>();

            // "2, 0,x,9,1": what is no mode is left out.
            Assert.Equal(new[] { MultifactorModes.Email, MultifactorModes.App, MultifactorModes.SMS }, settings.EnabledModes);
            // The URL and user lists keep their config text as written. The remember period comes
            // out as 30 days.
            Assert.Equal(new[] { "/MultiFactorFrontEndLogin" }, settings.MfaVerificationDisabledUrls);
            Assert.Equal(new[] { "Skipped@Example.com" }, settings.MfaVerificationDisabledUsers);
            Assert.False(settings.MfaVerificationDisabled);
            Assert.Equal(30, settings.RememberMfaDays);
        }

        [Fact]
        public void UserDataIsEncryptedOnceAndDecryptedBack()
        {
            var encryptor = Site.Get<IUserDataEncryptor>();
            var userData = new UserData { Phone = "5551234567", CarrierDomain = "txt.example.net", VerificationToken = "123456", AppSecretToken = "secret" };

            encryptor.Encrypt(userData);
            var phone = userData.Phone;
            // Encrypted values are recognisable by IEncryption, and the plain number does not
            // appear in them.
            Assert.True(Site.Get<IEncryption>().IsEncrypted(phone));
            Assert.DoesNotContain("5551234567", phone);
            // A second Encrypt leaves already encrypted fields unchanged, so one Decrypt brings
            // back the plain values.
            encryptor.Encrypt(userData);
            Assert.Equal(phone, userData.Phone);
            encryptor.Decrypt(userData);
            Assert.Equal(new[] { "5551234567", "txt.example.net", "123456", "secret" },
                new[] { userData.Phone, userData.CarrierDomain, userData.VerificationToken, userData.AppSecretToken });
        }

        [Fact]
        public void AuthenticatorAppSetsUpTheKeyAndAcceptsItsRfc6238Codes()
        {
            var app = Site.Get<IAuthenticatorApp>();

            var setup = app.GenerateSetupCode("user-example.com", "0123456789abcdef", 300, 300);

            // The manual entry key is the Base32 form of the secret, which Site.Totp then decodes.
            Assert.Equal("GAYTEMZUGU3DOOBZMFRGGZDFMY", setup.ManualEntryKey);
            var png = Convert.FromBase64String(setup.QrCodeSetupImageUrl.Substring("data:image/png;base64,".Length));
            // Bytes 1 to 3 of a PNG file's signature spell "PNG".
            Assert.Equal("PNG", Encoding.ASCII.GetString(png, 1, 3));
            Assert.True(app.ValidatePin("0123456789abcdef", Site.Totp(setup.ManualEntryKey, DateTime.UtcNow)));
            // A code from the previous 30-second step is still accepted, while one from five
            // minutes back is not.
            Assert.True(app.ValidatePin("0123456789abcdef", Site.Totp(setup.ManualEntryKey, DateTime.UtcNow.AddSeconds(-30))));
            Assert.False(app.ValidatePin("0123456789abcdef", Site.Totp(setup.ManualEntryKey, DateTime.UtcNow.AddMinutes(-5))));
        }

        /// <summary>
        /// Only RememberMfaDays is read by RememberMfa here; the other members return null or
        /// false.
        /// </summary>
        private class ZeroRememberMfaDays : IAppSettings
        {
            public IReadOnlyList<MultifactorModes> EnabledModes => null;
            public IReadOnlyList<string> MfaVerificationDisabledUrls => null;
            public IReadOnlyList<string> MfaVerificationDisabledUsers => null;
            public bool MfaVerificationDisabled => false;
            public int RememberMfaDays => 0;
        }

        [Fact]
        public void DeviceIsRememberedForTheSetDaysAndNotAtZero()
        {
            var context = Site.Request("/ZalrivelTFA/Verification");
            // A zero-day setting writes no cookie at all.
            new RememberMfa(new HttpContextWrapper(context), new ZeroRememberMfaDays(), Site.Get<IDateUtils>(), Site.Get<IEncryption>()).SetMfaPassed("a@example.com");
            Assert.Empty(context.Response.Cookies.AllKeys);

            Site.Get<IRememberMfa>().SetMfaPassed("a@example.com");
            // With the config's 30 days, the cookie expires 30 days from now in UTC.
            Assert.InRange(context.Response.Cookies["enq.emfamem"].Expires, DateTime.UtcNow.AddDays(29.9), DateTime.UtcNow.AddDays(30));
        }

        [Fact]
        public void TokenParserRefusesExpiredAndUnreadableTokens()
        {
            Site.Request("/ZalrivelTFA/Step1");
            var parser = Site.Get<ITokenParser>();
            // Builds a token as the site does: a JSON UserInfoToken, protected by MachineKey for
            // the user-id purpose, then Base64.
            string Protect(DateTime expiration) => Convert.ToBase64String(MachineKey.Protect(Encoding.UTF8.GetBytes(
                Site.Get<IJsonProvider>().Encode(new UserInfoToken { UserId = Guid.Empty, ExpirationUtc = expiration })), ProtectionPurposes.UserId));

            Assert.True(parser.ValidateToken(parser.ParseToken(Protect(DateTime.UtcNow.AddMinutes(1)))));
            Assert.False(parser.ValidateToken(parser.ParseToken(Protect(DateTime.UtcNow.AddSeconds(-1)))));
            // Well-formed Base64 that MachineKey cannot unprotect, and text that is not Base64 at
            // all, both parse to null instead of throwing.
            Assert.Null(parser.ParseToken("abcd"));
            Assert.Null(parser.ParseToken("not a token"));
        }

        [Fact]
        public void ProviderFactoryGivesEnabledProvidersInModeOrderAndTheUsersConfiguredOnes()
        {
            var factory = Site.Get<IProviderFactory>();
            var user = Site.NewUser();

            // Enabled providers come sorted by mode, not in the order the settings list them.
            Assert.Equal(new[] { MultifactorModes.App, MultifactorModes.SMS, MultifactorModes.Email }, factory.GetEnabledProviders().Select(x => x.Mode).ToArray());
            // A user with an email has only email configured; a user without one has none.
            Assert.Equal(new[] { MultifactorModes.Email }, factory.GetConfiguredProviders(user).Select(x => x.Mode).ToArray());
            Assert.Empty(factory.GetConfiguredProviders(Site.NewUser("")));
            // Saving a phone and carrier adds SMS ahead of email in the configured list.
            factory.GetProvider(MultifactorModes.SMS).SaveConfiguration(user, new SMSConfiguration { Phone = "5551234567", CarrierDomain = "txt.example.net" });
            Assert.Equal(new[] { MultifactorModes.SMS, MultifactorModes.Email }, factory.GetConfiguredProviders(user).Select(x => x.Mode).ToArray());
            // A mode value with no provider throws ArgumentException.
            Assert.Throws<ArgumentException>(() => factory.GetProvider((MultifactorModes)7));
        }
    }
}
