/*
 * Runs a four-step front-end login widget. Index shows the credentials form. Step2 checks that the
 * user exists and either signs in at once or lists that user's configured providers. Step3 has the
 * chosen provider prepare its test, and Step4 checks the code before signing in. User name and
 * password travel in the posted model through every step, so each step checks them again and looks
 * the user up again. Every step also sends an already signed-in identity straight on. Input errors
 * go back to Index as a URL-encoded error query parameter through ToIndexWithError.
 */
using System;
using System.Linq;
using System.Web;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using System.Web.Mvc;
using Zalrivel.MultifactorAuthentication.Business.Status.Interfaces;
using Zalrivel.MultifactorAuthentication.Mvc.Models;
using Zalrivel.Sitefinity.Utils.Security.Interfaces;
using Zalrivel.Sitefinity.Utils.SitefinitySystem.Interfaces;
using Zalrivel.Sitefinity.Utils.Users.Interfaces;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using Telerik.Sitefinity.Mvc;
using Telerik.Sitefinity.Mvc.ActionFilters;
using Telerik.Sitefinity.Security;

namespace Zalrivel.MultifactorAuthentication.Mvc.Controllers
{
    [ControllerToolboxItem(Name = "ZalrivelFrontEndMultifactorLogin", Title = "Multifactor Login", SectionName = "Zalrivel Widgets")]
    [HttpStatusCodeFilter]
    public class MultiFactorFrontEndLoginController : Controller
    {
        private readonly IProviderFactory _providerFactory;
        private readonly IUserManagerWrapper _userManager;
        private readonly IMultifactorStatus _multifactorStatus;
        private readonly HttpRequestBase _request;
        private readonly IClaimsManagerWrapper _claimsManager;
        private readonly ISecurityManagerWrapper _securityManager;
        private readonly ISystemManagerWrapper _systemManager;
        private readonly IHttpUtilityWrapper _httpUtility;
        private readonly IRememberMfa _rememberMfa;

        private const string UserNameRequired = "User name is required.";

        private const string PasswordRequired = "Password is required.";

        private const string InvalidLogin = "Invalid user name or password.";

        private const string SecurityCodeRequired = "Security code is required.";

        private const string InvalidSecurityCode = "Invalid security code.";

        /// <summary>
        /// Used by GetSuccessUrl when no local return URL is given; when this is null or
        /// whitespace, the fallback is "/".
        /// </summary>
        public string SuccessUrl { get; set; }
        
        public MultiFactorFrontEndLoginController(IProviderFactory providerFactory, 
            IUserManagerWrapper userManager, 
            IMultifactorStatus multifactorStatus, 
            HttpRequestBase request, 
            IClaimsManagerWrapper claimsManager, 
            ISecurityManagerWrapper securityManager, 
            ISystemManagerWrapper systemManager, 
            IHttpUtilityWrapper httpUtility, 
            IRememberMfa rememberMfa)
        {
            _providerFactory = providerFactory ?? throw new ArgumentNullException(nameof(providerFactory));
            _userManager = userManager ?? throw new ArgumentNullException(nameof(userManager));
            _multifactorStatus = multifactorStatus ?? throw new ArgumentNullException(nameof(multifactorStatus));
            _request = request ?? throw new ArgumentNullException(nameof(request));
            _claimsManager = claimsManager ?? throw new ArgumentNullException(nameof(claimsManager));
            _securityManager = securityManager ?? throw new ArgumentNullException(nameof(securityManager));
            _systemManager = systemManager ?? throw new ArgumentNullException(nameof(systemManager));
            _httpUtility = httpUtility ?? throw new ArgumentNullException(nameof(httpUtility));
            _rememberMfa = rememberMfa;
        }

        public ActionResult Index(string error = "", string returnUrl = "")
        {
            var identity = _claimsManager.GetCurrentIdentity();
            // In design mode the form is rendered even for a signed-in user; outside it, a
            // signed-in identity is redirected instead of seeing the form.
            if (!_systemManager.IsDesignMode && identity != null)
            {
                // An identity whose UserId is Guid.Empty counts as not signed in.
                if (identity.UserId != Guid.Empty)
                {
                    return Redirect(GetSuccessUrl(returnUrl));
                }
            }

            var model = new MultifactorFrontEndLoginModel { Error = error, ReturnUrl = returnUrl };
            return View(model);
        }

        
        [HttpPost]
        public ActionResult Step2(MultifactorFrontEndLoginModel model)
        {
            var identity = _claimsManager.GetCurrentIdentity();
            if (identity != null)
            {
                if (identity.UserId != Guid.Empty)
                {
                    // No return URL is passed here, so model.ReturnUrl is ignored and the target
                    // is SuccessUrl or "/".
                    return Redirect(GetSuccessUrl());
                }
            }

            if (string.IsNullOrWhiteSpace(model.UserName))
            {
                return ToIndexWithError(UserNameRequired);
            }

            if (string.IsNullOrWhiteSpace(model.Password))
            {
                return ToIndexWithError(PasswordRequired);
            }

            // Only the user's existence is checked at this step; the password is checked by
            // ValidateUserAndPassword once the multifactor decision is made.
            var user = _userManager.GetUser(model.UserName);
            if (user == null)
            {
                return ToIndexWithError(InvalidLogin);
            }

            // Stored on the model so the view can list the choices and later steps can rebuild the
            // same list for this user.
            model.EnabledProviders = _providerFactory.GetConfiguredProviders(user);
            // With no configured providers, or a device remembered for this user's email, the
            // multifactor status is marked as passed and authentication happens at once.
            if (!model.EnabledProviders.Any() || _rememberMfa.GetIsMfaPassed(user.Email))
            {
                _multifactorStatus.SetSuccess(true, user);
                return ValidateUserAndPassword(model);
            }

            // The status is recorded as not passed before the provider choice is shown, so a
            // pending login starts in the failed state.
            _multifactorStatus.SetSuccess(false, user);
            return View(model);
        }

        
        [HttpPost]
        public ActionResult Step3(MultifactorFrontEndLoginModel model)
        {
            var identity = _claimsManager.GetCurrentIdentity();
            if (identity != null)
            {
                if (identity.UserId != Guid.Empty)
                {
                    return Redirect(GetSuccessUrl());
                }
            }

            if (string.IsNullOrWhiteSpace(model.UserName))
            {
                return ToIndexWithError(UserNameRequired);
            }

            if (string.IsNullOrWhiteSpace(model.Password))
            {
                return ToIndexWithError(PasswordRequired);
            }

            var user = _userManager.GetUser(model.UserName);
            if (user == null)
            {
                return ToIndexWithError(InvalidLogin);
            }

            model.EnabledProviders = _providerFactory.GetConfiguredProviders(user);
            // The posted MultifactorModeId is compared with each provider's Mode cast to int, and
            // the first match wins.
            var provider = model.EnabledProviders.FirstOrDefault(x => (int)x.Mode == model.MultifactorModeId);
            // An unknown or missing mode gives 404 instead of an error message.
            if (!model.EnabledProviders.Any() || provider == null)
            {
                return HttpNotFound();
            }
            // The provider gets the request's HTTP_HOST header and the client address for its
            // test.
            provider.PrepareUserTest(user, _request.ServerVariables["HTTP_HOST"], _request.UserHostAddress);
            return View(model);
        }
        
        [HttpPost]
        public ActionResult Step4(MultifactorFrontEndLoginModel model)
        {
            var identity = _claimsManager.GetCurrentIdentity();
            if (identity != null)
            {
                if (identity.UserId != Guid.Empty)
                {
                    return Redirect(GetSuccessUrl());
                }
            }

            if (string.IsNullOrWhiteSpace(model.UserName))
            {
                return ToIndexWithError(UserNameRequired);
            }

            if (string.IsNullOrWhiteSpace(model.Password))
            {
                return ToIndexWithError(PasswordRequired);
            }

            var user = _userManager.GetUser(model.UserName);
            if (user == null)
            {
                return ToIndexWithError(InvalidLogin);
            }

            model.EnabledProviders = _providerFactory.GetConfiguredProviders(user);
            var provider = model.EnabledProviders.FirstOrDefault(x => (int)x.Mode == model.MultifactorModeId);

            // This check comes before the provider check, so an empty code with an unknown mode
            // still shows this error. Rendering the Step3 view directly does not call
            // PrepareUserTest again.
            if (string.IsNullOrWhiteSpace(model.SecurityCode))
            {
                model.Error = SecurityCodeRequired;
                return View("Step3", model);
            }

            if (provider == null)
            {
                return HttpNotFound();
            }

            if (!provider.Validate(user, model.SecurityCode))
            {
                // A wrong code resets the status to not passed before the code form is shown
                // again.
                _multifactorStatus.SetSuccess(false, user);
                model.Error = InvalidSecurityCode;
                return View("Step3", model);
            }
            _multifactorStatus.SetSuccess(true, user);

            // The && short-circuits, so ValidateUser runs only when the user asked to remember the
            // device, and the device is remembered only if the password is also valid.
            if (model.RememberThisDevice && _userManager.ValidateUser(model.UserName, model.Password))
            {
                _rememberMfa.SetMfaPassed(user.Email);
            }

            return ValidateUserAndPassword(model);
        }
        
        /// <summary>
        /// Both Step2 and Step4 end here after the multifactor status is set. The trimmed
        /// credentials are passed to the security manager, and its out value is discarded.
        /// </summary>
        private ActionResult ValidateUserAndPassword(MultifactorFrontEndLoginModel model)
        {            
            var password = model.Password.Trim();
            var userName = model.UserName.Trim();

            var reason = _securityManager.AuthenticateUser(null, userName, password, true, out _);
            switch (reason)
            {
                // An already signed-in session is sent to the Sitefinity sign-out address. Any
                // reason other than the two handled here counts as an invalid login.
                case UserLoggingReason.UserAlreadyLoggedIn:
                    return Redirect("~/Sitefinity/Signout?sts_signout=true");
                case UserLoggingReason.Success:
                    return Redirect(GetSuccessUrl(model.ReturnUrl));
            }

            return ToIndexWithError(InvalidLogin);
        }

        private string GetSuccessUrl(string returnUrl = "")
        {
            if (!string.IsNullOrWhiteSpace(returnUrl) && Url.IsLocalUrl(returnUrl))
            {
                return returnUrl;
            }
            if (!string.IsNullOrWhiteSpace(SuccessUrl))
            {
                return SuccessUrl;
            }

            return "/";
        }

        private ActionResult ToIndexWithError(string error)
        {
            // The message is URL-encoded into the query string, and Index receives it through its
            // error parameter.
            return Redirect(Url.Action("Index") + "?error=" + _httpUtility.UrlEncode(error));
        }
    }
}
