/*
 * Sends a one-time numeric token by text message to the phone stored in the user's UserData
 * record, then checks the code entered back. Setup uses a configuration screen.
 * GetConfigurationFormModel fills in the saved phone and carrier domain,
 * ReadConfigurationFromDictionary reads the posted fields, and SaveConfiguration stores them.
 * Whether a carrier domain is required depends on the ITextSender the factory creates, which
 * IsConfigured asks through RequiresDomain. PrepareUserTest must run before Validate: it stores a
 * fresh token with a 15-minute expiry and then sends it, and Validate hands the record and the
 * code to ISavedTokenValidator.
 */
using System;
using System.Collections.Generic;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Settings;
using Zalrivel.MultifactorAuthentication.Data.Entities;
using Zalrivel.MultifactorAuthentication.Data.Repositories.Interfaces;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services.Events;
using Zalrivel.Sitefinity.Utils.SMS.Interfaces;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    public class SMSProvider : IProvider
    {
        private readonly ITextSenderFactory _textSenderFactory;
        private readonly IUserDataRepository _userDataRepo;
        private readonly IPostedDataHelper _postedDataHelper;
        private readonly ISavedTokenValidator _savedTokenValidator;
        private readonly IValidationTokenGenerator _validationTokenGenerator;
        private readonly IPhoneUtils _phoneUtils;

        public SMSProvider
            (
                ITextSenderFactory textSenderFactory,
                IUserDataRepository userDataRepo,
                IPostedDataHelper postedDataHelper,
                ISavedTokenValidator savedTokenValidator,
                IValidationTokenGenerator validationTokenGenerator,
                IPhoneUtils phoneUtils
            )
        {
            this._textSenderFactory = textSenderFactory;
            this._userDataRepo = userDataRepo;
            this._postedDataHelper = postedDataHelper;
            this._savedTokenValidator = savedTokenValidator;
            this._validationTokenGenerator = validationTokenGenerator;
            this._phoneUtils = phoneUtils;
        }

        public bool HasConfigScreen => true;

        public string Title => "Text Message";

        public MultifactorModes Mode => MultifactorModes.SMS;

        public ConfigurationFormModel GetConfigurationFormModel(User user, string domain)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            // A blank domain throws, as in the authenticator-app provider.
            if (String.IsNullOrWhiteSpace(domain))
            {
                throw new ArgumentNullException(nameof(domain));
            }

            var userData = _userDataRepo.FindByUserId(user.Id);

            // A new text sender goes to the form, and a user without a record gets empty strings
            // rather than nulls for phone and domain.
            return new SMSConfigurationFormModel
            {
                TextSender = _textSenderFactory.CreateTextSender(),
                CarrierDomain = userData != null ? userData.CarrierDomain : "",
                Phone = userData != null ? userData.Phone : ""
            };
        }

        public ConfigurationBase GetConfiguration(User user)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            var userData = _userDataRepo.FindByUserId(user.Id);

            // Any existing record yields a configuration, even one with a blank phone; use
            // IsConfigured to learn whether SMS can actually be used.
            if(userData == null)
            {
                return null;
            }

            return new SMSConfiguration
            {
                Phone = userData.Phone,
                CarrierDomain = userData.CarrierDomain
            };
        }

        public bool IsConfigured(User user)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            // The domain rule comes from the sender the factory creates: with RequiresDomain
            // false, a phone alone is enough; with true, both phone and carrier domain must be
            // non-blank.
            var textSender = this._textSenderFactory.CreateTextSender();

            var userData = this._userDataRepo.FindByUserId(user.Id);

            return userData != null
                && !String.IsNullOrWhiteSpace(userData.Phone)
                && (!textSender.RequiresDomain || !String.IsNullOrWhiteSpace(userData.CarrierDomain));
        }

        public void PrepareUserTest(User user, string siteTitle, string requestIp)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            var userData = this._userDataRepo.FindByUserId(user.Id);

            // With no record there is no phone to text, so nothing is generated, saved or sent,
            // and a later Validate returns false.
            if(userData == null)
            {
                return;
            }

            // A new token replaces any earlier one, so only the most recently sent code validates.
            var token = _validationTokenGenerator.GenerateToken();

            userData.VerificationToken = token;

            // The expiry is in local time, matching SavedTokenValidator's DateTime.Now check,
            // which still accepts a code at the exact expiry instant.
            userData.VerificationTokenExpiration = DateTime.Now.AddMinutes(15);

            // The save and commit run inside Sitefinity's ElevatedModeRegion for the repository's
            // DynamicModuleManager, and the region is disposed before the text goes out.
            using (new ElevatedModeRegion(this._userDataRepo.DynamicModuleManager))
            {
                this._userDataRepo.Save(userData);

                this._userDataRepo.SaveChanges();
            }

            var textSender = this._textSenderFactory.CreateTextSender();

            var smsBody = GetSMSBody(siteTitle, token, user, requestIp);
            // The phone passes through StripPhone only at send time; the carrier domain is sent as
            // stored, even when it is blank.
            var phoneNumberStripped = this._phoneUtils.StripPhone(userData.Phone, false);

            textSender.SendText(phoneNumberStripped, userData.CarrierDomain, smsBody);
        }

        public ConfigurationBase ReadConfigurationFromDictionary(IDictionary<string, string[]> configurationData)
        {
            // Keys must match the form's field names exactly as written here, including
            // MultifactorySMSCarrierDomain; missing fields become empty strings.
            return new SMSConfiguration
            {
                CarrierDomain = this._postedDataHelper.GetString(configurationData, "MultifactorySMSCarrierDomain", ""),
                Phone = this._postedDataHelper.GetString(configurationData, "MultifactorSMSPhone", "")
            };
        }

        public void ResetConfiguration(User user)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            var userData = _userDataRepo.FindByUserId(user.Id);

            if (userData == null)
            {
                return;
            }

            // Blank strings make IsConfigured see the phone as missing, while the record and its
            // token fields remain.
            userData.Phone = "";
            userData.CarrierDomain = "";

            this._userDataRepo.Save(userData);
            this._userDataRepo.SaveChanges();
        }

        public void SaveConfiguration(User user, ConfigurationBase configuration)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));
            configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));

            // The cast throws InvalidCastException for any other configuration type.
            var smsConfig = (SMSConfiguration)configuration;

            // The first save creates the record, keyed by user ID, with the user name as its
            // title.
            var userData = this._userDataRepo.FindByUserId(user.Id) ?? new UserData
            {
                UserId = user.Id,
                Title = user.UserName
            };

            // Values are stored as posted, without stripping; StripPhone is applied only in
            // PrepareUserTest.
            userData.Phone = smsConfig.Phone;
            userData.CarrierDomain = smsConfig.CarrierDomain;

            this._userDataRepo.Save(userData);
            this._userDataRepo.SaveChanges();
        }

        public bool Validate(User user, string code)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            var userData = _userDataRepo.FindByUserId(user.Id);

            if (userData == null)
            {
                return false;
            }

            // A blank code makes the validator throw ArgumentNullException instead of returning
            // false.
            return this._savedTokenValidator.ValidateToken(userData, code);
        }
        
        /// <summary>
        /// This default ignores siteTitle, user and ip, so token 042817 is sent as "Login Token:
        /// 042817".
        /// </summary>
        protected virtual string GetSMSBody(string siteTitle, string token, User user, string ip)
        {
            return "Login Token: " + token;
        }
    }
}
