/*
 * Enrolls a user in an authenticator app by storing a secret in the user's UserData record, then
 * checks entered PINs against that secret. Setup is a round trip. GetConfigurationFormModel makes
 * a new secret and setup code, and the form posts that secret back as NewSecretKey.
 * ReadConfigurationFromDictionary turns the post into an AuthenticatorAppConfiguration, and
 * SaveConfiguration stores it only when DoSave is set. IsConfigured and GetConfiguration both
 * treat a blank AppSecretToken as not configured, and ResetConfiguration blanks it. No per-login
 * token is prepared; Validate hands the stored secret and the entered code to
 * IAuthenticatorApp.ValidatePin.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Hosting;
using Zalrivel.MultifactorAuthentication.Business.AuthenticatorApp.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Settings;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services.Events;
using Zalrivel.MultifactorAuthentication.Data.Repositories.Interfaces;
using Zalrivel.MultifactorAuthentication.Data.Entities;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    public class AuthenticatorAppProvider : IProvider
    {
        private readonly IAuthenticatorApp _authenticatorApp;
        private readonly ISitefinityManagerFactory sitefinityManagerFactory;
        private readonly UserProfileManager _userProfileManager;
        private readonly IUserDataRepository _userDataRepo;
        private readonly IPostedDataHelper _postedDataHelper;

        public AuthenticatorAppProvider(IAuthenticatorApp authenticatorApp, ISitefinityManagerFactory sitefinityManagerFactory, IUserDataRepository userDataRepo, IPostedDataHelper postedDataHelper)
        {
            _authenticatorApp = authenticatorApp;
            _userProfileManager = sitefinityManagerFactory.GetManager<UserProfileManager>(null, null);
            _userDataRepo = userDataRepo;
            _postedDataHelper = postedDataHelper;
        }

        /// <summary>
        /// True means callers show a setup screen for this mode, where the setup code and manual
        /// key from GetConfigurationFormModel are presented.
        /// </summary>
        public bool HasConfigScreen => true;

        public string Title => "Google Authenticator";

        public MultifactorModes Mode => MultifactorModes.App;

        public ConfigurationBase GetConfiguration(User user)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            var userData = _userDataRepo.FindByUserId(user.Id);

            // Null comes back both when no record exists and when the secret is blank, so an
            // account after ResetConfiguration reads as unconfigured.
            if(userData == null || String.IsNullOrWhiteSpace(userData.AppSecretToken))
            {
                return null;
            }

            return new AuthenticatorAppConfiguration
            {
                Token = userData.AppSecretToken
            };
        }

        public ConfigurationFormModel GetConfigurationFormModel(User user, string domain)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            if (String.IsNullOrWhiteSpace(domain))
            {
                throw new ArgumentNullException(nameof(domain));
            }

            // A new secret is made on every call: Guid text without its four hyphens leaves 32 hex
            // characters, so each load of the form offers a different key.
            string secretToken = Guid.NewGuid().ToString().Replace("-", "");
            // The label has the form UserName-domain; user "admin" on domain "site" gives
            // "admin-site".
            string title = user.UserName + "-" + domain;
            var setupInfo = _authenticatorApp.GenerateSetupCode(title, secretToken, 300, 300);

            // PreviouslyConfigured reflects the stored secret, not the new one; nothing is saved
            // here, so the new secret counts only after it is posted back and saved with DoSave
            // set.
            return new AppConfigurationFormModel
            {
                ManualEntryKey = setupInfo.ManualEntryKey,
                QrCodeSetupImageUrl = setupInfo.QrCodeSetupImageUrl,
                PreviouslyConfigured = IsConfigured(user),
                NewSecretKey = secretToken
            };
        }
        
        public bool IsConfigured(User user)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            var userData = _userDataRepo.FindByUserId(user.Id);

            return userData != null && !String.IsNullOrWhiteSpace(userData.AppSecretToken);
        }

        /// <summary>
        /// Nothing is generated or sent before a login check; Validate relies on the stored secret
        /// alone.
        /// </summary>
        public void PrepareUserTest(User user, string siteTitle, string requestIp)
        {
            return;
        }

        public ConfigurationBase ReadConfigurationFromDictionary(IDictionary<string, string[]> configurationData)
        {
            // Keys must match the form fields: NewSecretKey carries the secret from
            // GetConfigurationFormModel, and MultifactorAppConfigDoSave carries the save flag;
            // missing values become an empty token and false.
            return new AuthenticatorAppConfiguration
            {
                Token = this._postedDataHelper.GetString(configurationData, "NewSecretKey", ""),
                DoSave = this._postedDataHelper.GetBool(configurationData, "MultifactorAppConfigDoSave", false)
            };
        }

        public void ResetConfiguration(User user)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            var userData = _userDataRepo.FindByUserId(user.Id);

            if(userData == null)
            {
                return;
            }

            // The secret is blanked rather than the record deleted, so fields the other providers
            // use (phone, carrier domain, verification token) stay intact while IsConfigured turns
            // false.
            userData.AppSecretToken = "";

            this._userDataRepo.Save(userData);
            this._userDataRepo.SaveChanges();
        }

        public void SaveConfiguration(User user, ConfigurationBase configuration)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));
            configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));

            // The cast throws InvalidCastException for any other configuration type, so pass only
            // what this provider's ReadConfigurationFromDictionary returned.
            var appConfiguration = (AuthenticatorAppConfiguration)configuration;

            // Without the save flag the call does nothing, and any earlier secret stays in place.
            if(!appConfiguration.DoSave)
            {
                return;
            }

            // A first-time user has no record yet, so one is created keyed by user ID, with the
            // user name as its title.
            var userData = this._userDataRepo.FindByUserId(user.Id) ?? new UserData
            {
                UserId = user.Id,
                Title = user.UserName
            };

            userData.AppSecretToken = appConfiguration.Token;

            this._userDataRepo.Save(userData);
            this._userDataRepo.SaveChanges();
        }

        public bool Validate(User user, string code)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            var userData = _userDataRepo.FindByUserId(user.Id);

            if(userData == null)
            {
                return false;
            }

            // Only a missing record short-circuits to false; otherwise ValidatePin decides, given
            // the stored secret and the code exactly as entered.
            return this._authenticatorApp.ValidatePin(userData.AppSecretToken, code);
        }
    }
}
