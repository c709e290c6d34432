/*
 * Tests each sign-in provider from the container on its own, outside any controller. Form posts
 * are made into the key-to-values dictionary that the providers read their configuration from.
 * Saved state is then checked through the provider, the content store or the user data repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.Model;
using Xunit;
using Zalrivel.MultifactorAuthentication.Business.Providers;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Settings;
using Zalrivel.MultifactorAuthentication.Data.Repositories.Interfaces;
using Zalrivel.Sitefinity.MultifactorAuthentication.Data.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Tests
{
    public class ProviderTests
    {
        /// <summary>
        /// The factory hands back the provider registered for the mode.
        /// </summary>
        private static IProvider Provider(MultifactorModes mode) => Site.Get<IProviderFactory>().GetProvider(mode);

        /// <summary>
        /// Pairs alternate name and value, and each value becomes a one-item array. For example,
        /// ("a","1","b","2") gives a→["1"], b→["2"]; an odd last item is dropped because the length
        /// is halved with rounding down.
        /// </summary>
        private static IDictionary<string, string[]> Posted(params string[] pairs)
        {
            return Enumerable.Range(0, pairs.Length / 2).ToDictionary(x => pairs[x * 2], x => new[] { pairs[x * 2 + 1] });
        }

        [Fact]
        public void AuthenticatorAppKeyIsStoredEncryptedOnlyWhenAskedAndChecksCodes()
        {
            var provider = Provider(MultifactorModes.App);
            var user = Site.NewUser();
            var form = (AppConfigurationFormModel)provider.GetConfigurationFormModel(user, "example.com");

            // Posting the key without the save flag leaves the app not set up.
            provider.SaveConfiguration(user, provider.ReadConfigurationFromDictionary(Posted("NewSecretKey", form.NewSecretKey)));
            Assert.False(provider.IsConfigured(user));
            provider.SaveConfiguration(user, provider.ReadConfigurationFromDictionary(Posted("NewSecretKey", form.NewSecretKey, "MultifactorAppConfigDoSave", "true")));

            Assert.True(((AppConfigurationFormModel)provider.GetConfigurationFormModel(user, "example.com")).PreviouslyConfigured);
            // Reads the stored secret straight from the content item of this user, bypassing the
            // provider.
            var stored = new DynamicModuleManager().GetDataItems(Site.Get<IContentTypes>().UserDataType)
                .Single(x => x.GetValue<Guid>("UserId") == user.Id).GetValue<Lstring>("AppSecretToken");
            // The secret is stored with an "AES:" prefix, not as the plain key.
            Assert.StartsWith("AES:", stored);
            Assert.True(provider.Validate(user, Site.Totp(form.ManualEntryKey, DateTime.UtcNow)));
            Assert.False(provider.Validate(user, Site.Totp(form.ManualEntryKey, DateTime.UtcNow.AddMinutes(-5))));
            // A user who never set up the app gets no codes accepted.
            Assert.False(provider.Validate(Site.NewUser(), "123456"));
        }

        [Fact]
        public void TextMessageNeedsPhoneAndCarrierAndSendsTheCodeToTheStrippedPhone()
        {
            var provider = Provider(MultifactorModes.SMS);
            var user = Site.NewUser();
            var phone = new Random().Next(100000000, 999999999).ToString();

            // A phone without a carrier domain is not enough to count as set up.
            provider.SaveConfiguration(user, provider.ReadConfigurationFromDictionary(Posted("MultifactorSMSPhone", "+1 (" + phone + ")")));
            Assert.False(provider.IsConfigured(user));
            provider.SaveConfiguration(user, provider.ReadConfigurationFromDictionary(Posted("MultifactorSMSPhone", "+1 (" + phone + ")", "MultifactorySMSCarrierDomain", "txt.example.net")));
            Assert.True(provider.IsConfigured(user));

            provider.PrepareUserTest(user, "example.com", "127.0.0.1");
            // Everything but digits is removed from the phone. For example, "+1 (123456789)"
            // becomes "1123456789", and the code goes to that number at the carrier domain.
            var code = Site.CodeMailedTo("1" + phone + "@txt.example.net");
            Assert.False(provider.Validate(user, code == "000000" ? "000001" : "000000"));
            Assert.True(provider.Validate(user, code));
        }

        [Fact]
        public void EmailCodeLastsFifteenMinutes()
        {
            var provider = Provider(MultifactorModes.Email);
            var repository = Site.Get<IUserDataRepository>();
            var user = Site.NewUser();

            provider.PrepareUserTest(user, "example.com", "127.0.0.1");
            var code = Site.CodeMailedTo(user.Email);
            var userData = repository.FindByUserId(user.Id);
            // The expiry is kept in local time, between 14 and 15 minutes ahead when read back.
            Assert.InRange(userData.VerificationTokenExpiration.Value, DateTime.Now.AddMinutes(14), DateTime.Now.AddMinutes(15));
            Assert.True(provider.Validate(user, code));

            // Moving the expiry into the past through the repository makes the same code fail.
            userData.VerificationTokenExpiration = DateTime.Now.AddSeconds(-1);
            repository.Save(userData);
            repository.SaveChanges();
            Assert.False(provider.Validate(user, code));
        }
    }
}
