/*
 * Sends a one-time numeric token to the user's account email and checks the code the user types
 * back. The address comes from the Sitefinity User, so the configuration methods return empty
 * objects or do nothing, and IsConfigured needs only a non-blank email. PrepareUserTest must run
 * before Validate: it stores a fresh token and a 15-minute expiry in the user's UserData record,
 * then emails the token. Validate passes that record and the entered code to ISavedTokenValidator.
 * Subclasses can change the message text through GetEmailBody and GetEmailSubject.
 */
using System;
using System.Collections.Generic;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Settings;
using Zalrivel.MultifactorAuthentication.Data.Entities;
using Zalrivel.MultifactorAuthentication.Data.Repositories.Interfaces;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services.Events;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using System.Web.Security;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Zalrivel.Sitefinity.Utils.Emails;
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    public class EmailProvider : IProvider
    {
        private readonly IUserDataRepository _userDataRepo;
        private readonly IPostedDataHelper _postedDataHelper;
        private readonly ISavedTokenValidator _savedTokenValidator;
        private readonly IValidationTokenGenerator _validationTokenGenerator;
        private readonly INoSecurityScopeFactory _noSecurityScopeFactory;
        private readonly IStringEmail _stringEmail;

        public EmailProvider
        (
            IUserDataRepository userDataRepo, 
            IPostedDataHelper postedDataHelper, 
            ISavedTokenValidator savedTokenValidator,
            IValidationTokenGenerator validationTokenGenerator,
            INoSecurityScopeFactory noSecurityScopeFactory,
            IStringEmail stringEmail
        )
        {
            // Each dependency is checked here, so a missing one fails at construction rather than
            // partway through a login.
            _userDataRepo = userDataRepo ?? throw new ArgumentNullException(nameof(userDataRepo));
            _postedDataHelper = postedDataHelper ?? throw new ArgumentNullException(nameof(postedDataHelper));
            _savedTokenValidator = savedTokenValidator ?? throw new ArgumentNullException(nameof(savedTokenValidator));
            _validationTokenGenerator = validationTokenGenerator ?? throw new ArgumentNullException(nameof(validationTokenGenerator));
            _noSecurityScopeFactory = noSecurityScopeFactory ?? throw new ArgumentNullException(nameof(noSecurityScopeFactory));
            _stringEmail = stringEmail ?? throw new ArgumentNullException(nameof(stringEmail));
        }

        /// <summary>
        /// False means callers skip the setup screen; the profile email is used as it is.
        /// </summary>
        public bool HasConfigScreen => false;

        public string Title => "Email";

        public MultifactorModes Mode => MultifactorModes.Email;

        public ConfigurationFormModel GetConfigurationFormModel(User user, string domain)
        {
            // An empty model, because nothing is edited for this mode.
            return new EmailConfigurationFormModel();
        }

        public ConfigurationBase GetConfiguration(User user)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            return new EmailConfiguration
            {
                Email = user.Email
            };
        }

        public bool IsConfigured(User user)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            // Only the profile email counts; a user with no UserData record still shows as
            // configured.
            return !String.IsNullOrWhiteSpace(user.Email);
        }

        public void PrepareUserTest(User user, string siteTitle, string requestIp)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));
            
            // Unlike SMSProvider, this creates a missing record, because the address lives on the
            // User and the record is needed only to hold the token.
            var userData = _userDataRepo.FindByUserId(user.Id) ?? new UserData
            {
                UserId = user.Id,
                Title = user.UserName
            };

            // Each call replaces any earlier token, so only the most recently emailed code can
            // validate.
            var token = _validationTokenGenerator.GenerateToken();

            userData.VerificationToken = token;

            // The expiry uses local time, matching the DateTime.Now check in SavedTokenValidator;
            // a token issued at 10:00 is accepted through 10:15.
            userData.VerificationTokenExpiration = DateTime.Now.AddMinutes(15);

            // The save and commit run inside a scope taken for the repository's
            // DynamicModuleManager, and that scope is disposed before the email is built or sent.
            using (this._noSecurityScopeFactory.GetNoSecurityScope(this._userDataRepo.DynamicModuleManager))
            {
                this._userDataRepo.Save(userData);

                this._userDataRepo.SaveChanges();
            }

            // The token is committed before sending, so if sending throws, the record still holds
            // a live token the user never received.
            var emailBody = GetEmailBody(siteTitle, token, user, requestIp);
            var emailSubject = GetEmailSubject(siteTitle, token, user);

            // The body uses HTML line breaks, so IsHtml must stay true for the text to render as
            // laid out.
            var email = new StringEmailArgs
            {
                Subject = emailSubject,
                Body = emailBody,
                ToAddresses = new List<string> { user.Email },
                IsHtml = true
            };

            _stringEmail.SendStringEmail(email);
        }

        public ConfigurationBase ReadConfigurationFromDictionary(IDictionary<string, string[]> configurationData)
        {
            // Nothing is posted for this mode, and SaveConfiguration ignores whatever it is given.
            return new EmailConfiguration();
        }

        /// <summary>
        /// There is nothing to clear: the address belongs to the user profile, not to UserData.
        /// </summary>
        public void ResetConfiguration(User user)
        {
        }

        public void SaveConfiguration(User user, ConfigurationBase configuration)
        {
            return;
        }

        public bool Validate(User user, string code)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            var userData = _userDataRepo.FindByUserId(user.Id);

            // With no record there is no stored token to compare, so the code is rejected.
            if (userData == null)
            {
                return false;
            }

            // A blank code makes the validator throw ArgumentNullException instead of returning
            // false.
            return this._savedTokenValidator.ValidateToken(userData, code);
        }

        /// <summary>
        /// Override this to change the email body
        /// </summary>
        protected virtual string GetEmailBody(string siteTitle, string token, User user, string requestIp)
        {
            // For token 042817, the body gives the intro line, then "Security Token: 042817", four
            // line breaks and the request IP address.
            string body = "This is the login token for " + siteTitle + ".  Enter it in the security token field when prompted.<br /><br />";
            body += "Security Token: " + token;
            body += "<br /><br /><br /><br />";
            body += "Login request IP address: " + requestIp;

            return body;
        }

        /// <summary>
        /// Override this to change the email subject
        /// </summary>
        protected virtual string GetEmailSubject(string siteTitle, string token, User user)
        {
            // A site titled "Portal" gets the subject "Portal Authentication"; this default
            // ignores token and user.
            return siteTitle + " Authentication";
        }
    }
}
