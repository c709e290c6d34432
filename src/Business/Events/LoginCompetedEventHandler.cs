/*
 * Runs after each Sitefinity login and, when the user still needs a second factor, turns that
 * login into a redirect to the MFA steps. It returns early in these cases: when the flag set by
 * the verification controller marks this as its own re-login, when there is no HTTP context, when
 * the login failed, when MFA is off globally or for the current URL, for external-provider users,
 * for users on the disabled list, for users with no configured provider, and when the
 * remember-device cookie matches the email. Otherwise it builds a short-lived protected token,
 * sets the user's stored CodeValidated flag, marks the user as not logged in, and redirects to
 * Step1.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using Zalrivel.MultifactorAuthentication.Business.Events.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Settings;
using Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Status;
using Zalrivel.MultifactorAuthentication.Business.Status.Interfaces;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using Zalrivel.Sitefinity.Utils.Users.Interfaces;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Web.Events;

namespace Zalrivel.MultifactorAuthentication.Business.Events
{
    public class LoginCompetedEventHandler : ILoginCompletedEventHandler
    {
        private readonly IMultifactorStatus _multifactorStatus;
        private readonly IProviderFactory _providerFactory;
        private readonly IUserManagerWrapper _userManager;
        private readonly IAppSettings _appSettings;
        private readonly HttpContextBase _context;
        private readonly IJsonProvider _jsonProvider;
        private readonly IRememberMfa _rememberMfa;
        private readonly INoSecurityScopeFactory _noSecurityScopeFactory;
        private readonly IVerificationComplete _verificationComplete;

        public LoginCompetedEventHandler(IMultifactorStatus multifactorStatus, IProviderFactory providerFactory,
            IUserManagerWrapper userManager, IAppSettings appSettings, HttpContextBase context,
            IJsonProvider jsonProvider, IRememberMfa rememberMfa, INoSecurityScopeFactory noSecurityScopeFactory,
            IVerificationComplete verificationComplete)
        {
            _multifactorStatus = multifactorStatus;
            _providerFactory = providerFactory;
            _userManager = userManager;
            _appSettings = appSettings;
            _context = context;
            _jsonProvider = jsonProvider;
            _rememberMfa = rememberMfa;
            _noSecurityScopeFactory = noSecurityScopeFactory;
            _verificationComplete = verificationComplete;
        }

        public void LoginCompleted(ILoginCompletedEvent evt)
        {
            // This bypasses the event so SecurityManager.AuthenticateUser can be called again without causing MFA to be queried again
            if (_verificationComplete.GetVerificationComplete())
            {
                // The flag is cleared before returning, so only the one AuthenticateUser call made
                // after verification is let through, and any later login in the same request is
                // checked again.
                _verificationComplete.SetVerificationComplete(false);
                return;
            }

            if (_context == null)
            {
                return;
            }

            if (evt.LoginResult != UserLoggingReason.Success)
            {
                return;
            }

            if (_appSettings.MfaVerificationDisabled)
            {
                return;
            }

            // Both sides are lower-cased, so a disabled prefix of /API matches /api/items?x=1.
            var currentUrl = _context.Request.Url.PathAndQuery.ToLower();
            if (_appSettings.MfaVerificationDisabledUrls.Any(x => currentUrl.StartsWith(x.ToLower())))
            {
                return;
            }

            var userId = Guid.Parse(evt.UserId);
            var user = _userManager.GetUser(userId);
            string compareEmail = user.Email.ToLower();

            if (!string.IsNullOrWhiteSpace(user.ExternalProviderName))
            {
                // Login is with external provider (ex: Azure AD)
                return;
            }
            
            if (_appSettings.MfaVerificationDisabledUsers.Any(x => compareEmail == x.ToLower()))
            {
                return;
            }

            var multiFactorEnabledProviders = _providerFactory.GetConfiguredProviders(user);
            if (multiFactorEnabledProviders.Count <= 0)
            {
                return;
            }

            // The original-case email is passed, because the cookie's comparison is exact.
            if (_rememberMfa.GetIsMfaPassed(user.Email))
            {
                return;
            }

            // ValidateToken compares this against DateTime.UtcNow, so every step through
            // Verification must be posted within these 15 minutes.
            var expiration = DateTime.UtcNow.AddMinutes(15);
            var token = new UserInfoToken
            {
                UserId = userId,
                ExpirationUtc = expiration,
                ReturnUrl = _context.Request.QueryString["ReturnUrl"]
            };

            var tokenJson = _jsonProvider.Encode(token);
            // The token is UTF-8 encoded, protected under the UserId purpose and then Base64
            // encoded; TokenParser.ParseToken undoes these steps in reverse, so the purpose must
            // match on both sides.
            var protectedTokenJson = Convert.ToBase64String(MachineKey.Protect(System.Text.Encoding.UTF8.GetBytes(tokenJson), ProtectionPurposes.UserId));
            // The controller's steps redirect to the home page unless GetSuccess finds this flag
            // set.
            _multifactorStatus.SetSuccess(true, user);
            
            // Prevent "nofailure" mode from allowing MFA to be bypassed
            using (_noSecurityScopeFactory.GetNoSecurityScope())
            {
                // The login that raised this event is marked as not logged in and saved, so it
                // does not count until Verification authenticates the user again.
                user.IsLoggedIn = false;
                _userManager.SaveChanges();
            }

            // UrlEncode is needed because Base64 can contain '+', '/' and '='. The true argument
            // ends the response at the redirect.
            _context.Response.Redirect("/ZalrivelTFA/Step1?t=" + HttpUtility.UrlEncode(protectedTokenJson), true);
        }
    }
}
