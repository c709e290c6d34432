/*
 * Serves the MFA pages under the ZalrivelTFA route prefix, where the login handler sends users.
 * Step1 lists the user's configured providers. Step2 has the chosen provider prepare its test.
 * Verification checks the code and signs the user in. Each step first parses and validates the
 * protected token, from the query as t or from the posted model. It then loads the user the token
 * names and requires the CodeValidated flag set by the login handler; a bad or expired token, or a
 * missing flag, sends the browser home.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Status;
using Zalrivel.MultifactorAuthentication.Business.Status.Interfaces;
using Zalrivel.MultifactorAuthentication.Mvc.Models;
using Zalrivel.Sitefinity.Utils.Security.Interfaces;
using Zalrivel.Sitefinity.Utils.Users.Interfaces;
using Telerik.Sitefinity.Mvc.ActionFilters;
using Telerik.Sitefinity.Security;

namespace Zalrivel.MultifactorAuthentication.Mvc.Controllers
{
    [RoutePrefix("ZalrivelTFA")]
    [HttpStatusCodeFilter]
    public class MultiFactorLoginController : Controller
    {
        private readonly IProviderFactory _providerFactory;
        private readonly HttpRequestBase _request;
        private readonly IUserManagerWrapper _userManager;
        private readonly IMultifactorStatus _multifactorStatus;
        private readonly IUserLogout _userLogout;
        private readonly IRememberMfa _rememberMfa;
        private readonly ITokenParser _tokenParser;
        private readonly IVerificationComplete _verificationComplete;

        public MultiFactorLoginController(IProviderFactory providerFactory, HttpRequestBase request,
            IUserManagerWrapper userManager, IMultifactorStatus multifactorStatus, IUserLogout userLogout,
            IRememberMfa rememberMfa, ITokenParser tokenParser, IVerificationComplete verificationComplete)
        {
            _providerFactory = providerFactory;
            _request = request;
            _userManager = userManager;
            _multifactorStatus = multifactorStatus;
            _userLogout = userLogout;
            _rememberMfa = rememberMfa;
            _tokenParser = tokenParser;
            _verificationComplete = verificationComplete;
        }

        [Route]
        public ActionResult Index()
        {
            // Route matching ignores case, so this path reaches Step1, where the missing t makes
            // the token check redirect home.
            return Redirect("/ZalrivelTFA/step1");
        }

        [Route("Logout")]
        public ActionResult Logout()
        {
            _userLogout.LogOut();
            return Redirect("/");
        }

        [Route("Step1")]
        [HttpGet]
        public ActionResult Step1(string t)
        {
            // ParseToken returns null for unreadable input and ValidateToken refuses null, so
            // token is used only after both pass.
            var token = _tokenParser.ParseToken(t);
            if (!_tokenParser.ValidateToken(token))
            {
                return Redirect("/");
            }

            var user = _userManager.GetUser(token.UserId);
            var success = _multifactorStatus.GetSuccess(user);

            if (!success)
            {
                return Redirect("/");
            }

            // The raw token string stays in the model, so it can be posted on to the next step and
            // checked again there.
            var model = new MultifactorLoginModel {Token = t};
            var enabledProviders = _providerFactory.GetConfiguredProviders(user);
            if (enabledProviders.Count <= 0)
            {
                // A user with no configured provider gets a 404 rather than a redirect.
                return HttpNotFound();
            }

            model.EnabledProviders = enabledProviders;
            return View("Step1", model);
        }

        [Route("Step2")]
        [HttpPost]
        public ActionResult Step2(MultifactorLoginModel model)
        {
            var token = _tokenParser.ParseToken(model.Token);
            if (!_tokenParser.ValidateToken(token))
            {
                return Redirect("/");
            }

            var user = _userManager.GetUser(token.UserId);
            var success = _multifactorStatus.GetSuccess(user);

            if (!success)
            {
                return Redirect("/");
            }

            model.EnabledProviders = _providerFactory.GetConfiguredProviders(user);
            // The posted MultifactorModeId is compared with the integer value of each provider's
            // Mode. A mode the user has not configured gives a 404.
            var provider = model.EnabledProviders.FirstOrDefault(x => (int) x.Mode == model.MultifactorModeId);
            if (provider == null)
            {
                return HttpNotFound();
            }

            // The provider receives the request's host header and the client address.
            provider.PrepareUserTest(user, _request.ServerVariables["HTTP_HOST"], _request.UserHostAddress);
            return View("Step2", model);
        }

        [Route("Verification")]
        [HttpPost]
        public ActionResult Verification(MultifactorLoginModel model)
        {
            var token = _tokenParser.ParseToken(model.Token);
            if (!_tokenParser.ValidateToken(token))
            {
                return Redirect("/");
            }

            var user = _userManager.GetUser(token.UserId);
            var success = _multifactorStatus.GetSuccess(user);

            if (!success)
            {
                return Redirect("/");
            }

            model.EnabledProviders = _providerFactory.GetConfiguredProviders(user);
            var provider = model.EnabledProviders.FirstOrDefault(x => (int) x.Mode == model.MultifactorModeId);
            if (provider == null)
            {
                return HttpNotFound();
            }

            // A wrong code re-renders Step2 with FailedSecurityCode set and the same token, so
            // retries are possible until the token expires.
            if (!provider.Validate(user, model.SecurityCode))
            {
                model.FailedSecurityCode = true;
                return View("Step2", model);
            }

            if (model.RememberThisDevice)
            {
                _rememberMfa.SetMfaPassed(user.Email);
            }

            // This must come before AuthenticateUser, which raises the login-completed event. The
            // handler sees the flag, clears it, and lets this login through instead of redirecting
            // to Step1 again.
            _verificationComplete.SetVerificationComplete(true);
            // The user is authenticated by user name only, since the code has just been accepted;
            // the out value is discarded.
            var result = SecurityManager.AuthenticateUser(null, user.UserName, true, out _);
            if (result != UserLoggingReason.Success)
            {
                // The failure reason's enum name is passed to the home page as err.
                return Redirect("/?err=" + result);
            }

            // return user to their original URL if supplied on the querystring as login bounces them to /ZalrivelTFA/Step1
            if (!string.IsNullOrWhiteSpace(token.ReturnUrl))
            {
                return Redirect(token.ReturnUrl);
            }

            // Without a ReturnUrl in the token, the user is sent to /Sitefinity.
            return Redirect("/Sitefinity");
        }
    }
}
