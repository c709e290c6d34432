/*
 * Drives the multifactor sign-in through its controllers the way a browser would, one request at a
 * time. Each step makes a new current request with the cookies from the step before, then asks the
 * container for a controller. The two-step login, the front-end login widget and the configuration
 * widget are each run from sign-in or setup through to the code check. The email and text-message
 * codes are read back from the mails that were sent.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Telerik.Sitefinity.Security.Claims;
using Telerik.Sitefinity.Services;
using Telerik.Sitefinity.Configuration;
using Xunit;
using Zalrivel.MultifactorAuthentication.Business.Providers;
using Zalrivel.MultifactorAuthentication.Mvc.Controllers;
using Zalrivel.MultifactorAuthentication.Mvc.Models;

namespace Zalrivel.MultifactorAuthentication.Tests
{
    public class JobTests
    {
        /// <summary>
        /// Any action other than "Step2" goes to Verification. Both run against a POST to the
        /// /ZalrivelTFA route.
        /// </summary>
        private static ActionResult Post(string action, MultifactorLoginModel model, HttpCookieCollection cookies = null)
        {
            // The empty form string, not null, makes Site.Request send a POST with no body fields.
            Site.Request("/ZalrivelTFA/" + action, "", cookies);
            var controller = Site.Get<MultiFactorLoginController>();
            return action == "Step2" ? controller.Step2(model) : controller.Verification(model);
        }

        /// <summary>
        /// Signs in at the front-end login URL, which the settings list as skipping the second
        /// step. The response cookies therefore hold a full sign-in that later requests can reuse.
        /// </summary>
        private static HttpCookieCollection SignedIn(Telerik.Sitefinity.Security.Model.User user)
        {
            Site.SignIn(user, null, "/MultiFactorFrontEndLogin/Step2");
            return HttpContext.Current.Response.Cookies;
        }

        /// <summary>
        /// The provider values travel only in the posted form. The model carries just ReturnUrl,
        /// which decides where SaveConfig redirects.
        /// </summary>
        private static ActionResult SaveConfig(HttpCookieCollection cookies, string form, string returnUrl = "")
        {
            Site.Request("/MultifactorConfiguration/SaveConfig", form, cookies);
            return Site.Controller<MultifactorConfigurationController>().SaveConfig(new MultifactorConfigurationModel { ReturnUrl = returnUrl });
        }

        private static AppConfigurationFormModel AppSetup(HttpCookieCollection cookies)
        {
            Site.Request("/MultifactorConfiguration", null, cookies);
            // Index yields a view whose model maps each enabled provider to its form model.
            var model = (MultifactorConfigurationModel)((ViewResult)Site.Controller<MultifactorConfigurationController>().Index()).Model;
            // Single throws unless exactly one authenticator-app form model is present.
            return model.EnabledConfigurationModelsByProviders.Values.OfType<AppConfigurationFormModel>().Single();
        }

        [Fact]
        public void StartRegistersTheModuleAndItsKernel()
        {
            Site.Request("/");
            // The module must be registered in SystemConfig to start with the application; the
            // second assert shows its kernel can build the login controller.
            var modules = ConfigManager.GetManager().GetSection<SystemConfig>().ApplicationModules.Elements;

            Assert.Contains(modules, x => x.Name == ZalrivelMultifactorAuthenticationModule.ModuleName && x.StartupType == StartupType.OnApplicationStart);
            Assert.NotNull(Site.Get<MultiFactorLoginController>());
        }

        [Fact]
        public void SignInAsksTheSecondStepThenSignsInWithTheCode()
        {
            var user = Site.NewUser();

            // The default sign-in URL carries ReturnUrl=/Pages. Instead of going there, the site
            // redirects to Step1 with a token in "t".
            var step1Url = Site.SignIn(user);
            Assert.StartsWith("/ZalrivelTFA/Step1?t=", step1Url);
            Site.Request(step1Url, null, HttpContext.Current.Response.Cookies);
            // After following the redirect, the identity is still empty: password alone does not
            // sign the user in.
            Assert.Equal(Guid.Empty, ClaimsManager.GetCurrentIdentity().UserId);
            var token = Site.Token(step1Url);
            var step1 = (MultifactorLoginModel)((ViewResult)Site.Get<MultiFactorLoginController>().Step1(token)).Model;
            // A new user has an address but nothing else set up, so email is the only offered
            // method.
            Assert.Equal(new[] { "Email" }, step1.EnabledProviders.Select(x => x.Title).ToArray());

            // Step2 with mode id 2 mails the code that the next line reads back.
            Post("Step2", new MultifactorLoginModel { Token = token, MultifactorModeId = 2 });
            var code = Site.CodeMailedTo(user.Email);
            // The wrong code is picked to differ from the real one. If the mailed code is
            // "000000", "000001" is sent; otherwise "000000" is sent.
            var failed = (ViewResult)Post("Verification", new MultifactorLoginModel { Token = token, MultifactorModeId = 2, SecurityCode = code == "000000" ? "000001" : "000000" });
            Assert.Equal("Step2", failed.ViewName);
            Assert.True(((MultifactorLoginModel)failed.Model).FailedSecurityCode);
            // The right code finishes sign-in and redirects to the ReturnUrl given at the first
            // step.
            var done = (RedirectResult)Post("Verification", new MultifactorLoginModel { Token = token, MultifactorModeId = 2, SecurityCode = code });
            Assert.Equal("/Pages", done.Url);
            Site.Request("/Sitefinity", null, HttpContext.Current.Response.Cookies);
            Assert.Equal(user.Id, ClaimsManager.GetCurrentIdentity().UserId);

            // An unreadable token sends the browser back to the root rather than showing Step1.
            Assert.Equal("/", ((RedirectResult)Site.Get<MultiFactorLoginController>().Step1("made-up")).Url);
        }

        [Fact]
        public void TextMessageSetUpInTheWidgetCarriesTheCode()
        {
            var user = Site.NewUser();
            // A random nine-digit number gives this test its own address, so the newest mail to it
            // is this test's code.
            var phone = new Random().Next(100000000, 999999999).ToString();
            SaveConfig(SignedIn(user), "MultifactorSMSPhone=" + phone + "&MultifactorySMSCarrierDomain=txt.example.net");

            var token = Site.Token(Site.SignIn(user));
            Post("Step2", new MultifactorLoginModel { Token = token, MultifactorModeId = 1 });
            var code = Site.CodeMailedTo(phone + "@txt.example.net");

            Assert.IsType<RedirectResult>(Post("Verification", new MultifactorLoginModel { Token = token, MultifactorModeId = 1, SecurityCode = code }));
        }

        [Fact]
        public void AuthenticatorAppSetUpInTheWidgetChecksItsCodes()
        {
            var user = Site.NewUser();
            var app = AppSetup(SignedIn(user));
            // The QR code comes inline as a base64 PNG data URL.
            Assert.StartsWith("data:image/png;base64,", app.QrCodeSetupImageUrl);
            // Posts both true and false for the save flag, as an MVC checkbox with its hidden
            // field does. The key is still kept, since codes from it pass below.
            SaveConfig(SignedIn(user), "NewSecretKey=" + app.NewSecretKey + "&MultifactorAppConfigDoSave=true&MultifactorAppConfigDoSave=false");

            var token = Site.Token(Site.SignIn(user));
            // A code from five minutes ago falls outside the accepted window, so Verification
            // shows the view again instead of redirecting.
            var wrong = Site.Totp(app.ManualEntryKey, DateTime.UtcNow.AddMinutes(-5));
            Assert.IsType<ViewResult>(Post("Verification", new MultifactorLoginModel { Token = token, MultifactorModeId = 0, SecurityCode = wrong }));
            var code = Site.Totp(app.ManualEntryKey, DateTime.UtcNow);
            Assert.IsType<RedirectResult>(Post("Verification", new MultifactorLoginModel { Token = token, MultifactorModeId = 0, SecurityCode = code }));
        }

        [Fact]
        public void RememberedDeviceSkipsTheSecondStep()
        {
            var user = Site.NewUser();
            var token = Site.Token(Site.SignIn(user));
            Post("Step2", new MultifactorLoginModel { Token = token, MultifactorModeId = 2 });
            // Asking to remember this device leaves a cookie in the response, which the next
            // sign-in sends back.
            Post("Verification", new MultifactorLoginModel { Token = token, MultifactorModeId = 2, SecurityCode = Site.CodeMailedTo(user.Email), RememberThisDevice = true });
            var cookies = HttpContext.Current.Response.Cookies;

            // With that cookie there is no redirect, because the second step is skipped and the
            // user is signed in at once.
            Assert.Null(Site.SignIn(user, cookies));
            Assert.True(user.IsLoggedIn);
            // Without the cookie, the same user is asked for the second step again.
            Assert.StartsWith("/ZalrivelTFA/Step1", Site.SignIn(user));
        }

        [Fact]
        public void SecondStepIsSkippedWhereTheSettingsSay()
        {
            var external = Site.NewUser();
            // Any external provider name marks the user as signing in elsewhere, and such users
            // skip the second step.
            external.ExternalProviderName = "AzureAD";

            // Four ways to skip the step: a login URL on the disabled list; a user on the disabled
            // list, where the case differs from the listed entry so the match ignores case; an
            // external user; and a user with an empty email, who has no method set up.
            Assert.Null(Site.SignIn(Site.NewUser(), null, "/MultiFactorFrontEndLogin/Step2"));
            Assert.Null(Site.SignIn(Site.NewUser("Skipped@example.com")));
            Assert.Null(Site.SignIn(external));
            Assert.Null(Site.SignIn(Site.NewUser("")));
        }

        [Fact]
        public void LogoutSignsOutAndIndexGoesToStep1()
        {
            var user = Site.NewUser();
            var cookies = SignedIn(user);
            Site.Request("/ZalrivelTFA/Logout", null, cookies);

            // Logout signs the user out and goes to the root.
            Assert.Equal("/", ((RedirectResult)Site.Get<MultiFactorLoginController>().Logout()).Url);
            Assert.False(user.IsLoggedIn);
            // Index sends the browser on to the lower-case step1 URL.
            Assert.Equal("/ZalrivelTFA/step1", ((RedirectResult)Site.Get<MultiFactorLoginController>().Index()).Url);
        }

        [Fact]
        public void FrontEndLoginWidgetChecksCredentialsAndTheCode()
        {
            // Each widget action gets a fresh POST request and a controller with routes and URL
            // helper set.
            MultiFactorFrontEndLoginController Widget(string action, HttpCookieCollection cookies = null)
            {
                Site.Request("/MultiFactorFrontEndLogin/" + action, "", cookies);
                return Site.Controller<MultiFactorFrontEndLoginController>();
            }

            var user = Site.NewUser();
            var noMethod = Site.NewUser("");
            // Reads the "error" query value from the redirect URL that a failed step returns.
            string Error(ActionResult result) => HttpUtility.ParseQueryString(((RedirectResult)result).Url.Split('?')[1])["error"];
            // Checks run in order: user name, then password, then the credentials. An unknown user
            // and a wrong password get the same message.
            Assert.Equal("User name is required.", Error(Widget("Step2").Step2(new MultifactorFrontEndLoginModel { Password = "password" })));
            Assert.Equal("Password is required.", Error(Widget("Step2").Step2(new MultifactorFrontEndLoginModel { UserName = user.UserName })));
            Assert.Equal("Invalid user name or password.", Error(Widget("Step2").Step2(new MultifactorFrontEndLoginModel { UserName = "nobody", Password = "password" })));
            Assert.Equal("Invalid user name or password.", Error(Widget("Step2").Step2(new MultifactorFrontEndLoginModel { UserName = noMethod.UserName, Password = "wrong" })));
            // A user with no method set up and the right password goes straight to ReturnUrl.
            Assert.Equal("/Pages", ((RedirectResult)Widget("Step2").Step2(new MultifactorFrontEndLoginModel { UserName = noMethod.UserName, Password = "password", ReturnUrl = "/Pages" })).Url);

            var model = new MultifactorFrontEndLoginModel { UserName = user.UserName, Password = "password", MultifactorModeId = 2 };
            // The right credentials show the method choice, with email as the only entry.
            Assert.Single(((MultifactorFrontEndLoginModel)((ViewResult)Widget("Step2").Step2(model)).Model).EnabledProviders);
            // Step3 with mode 2 mails the code.
            Widget("Step3").Step3(model);
            var code = Site.CodeMailedTo(user.Email);
            // Step4 reports a missing code and an invalid code in the view model rather than by
            // redirect.
            Assert.Equal("Security code is required.", ((MultifactorFrontEndLoginModel)((ViewResult)Widget("Step4").Step4(model)).Model).Error);
            model.SecurityCode = code == "000000" ? "000001" : "000000";
            Assert.Equal("Invalid security code.", ((MultifactorFrontEndLoginModel)((ViewResult)Widget("Step4").Step4(model)).Model).Error);
            model.SecurityCode = code;
            model.Password = "wrong";
            // Step4 checks the password again, so a right code with a wrong password still fails.
            Assert.Equal("Invalid user name or password.", Error(Widget("Step4").Step4(model)));
            model.Password = "password";
            model.RememberThisDevice = true;
            Assert.Equal("/", ((RedirectResult)Widget("Step4").Step4(model)).Url);
            Assert.True(user.IsLoggedIn);
            Assert.NotNull(HttpContext.Current.Response.Cookies["enq.emfamem"].Value);
        }

        [Fact]
        public void ConfigurationWidgetSavesAndGoesOnlyToLocalReturnUrls()
        {
            var user = Site.NewUser();
            var cookies = SignedIn(user);
            var app = AppSetup(cookies);
            SaveConfig(cookies, "NewSecretKey=" + app.NewSecretKey + "&MultifactorAppConfigDoSave=true");

            // A local ReturnUrl is followed after saving.
            Assert.Equal("/Pages", ((RedirectResult)SaveConfig(cookies, "NewSecretKey=other", "/Pages")).Url);
            // An absolute URL to another host is refused, and the action redirects to Index
            // instead.
            Assert.Equal("Index", ((RedirectToRouteResult)SaveConfig(cookies, "NewSecretKey=other", "http://example.com/")).RouteValues["action"]);
            // The saves with key "other" and no save flag did not undo the earlier setup.
            Assert.True(AppSetup(cookies).PreviouslyConfigured);

            // Makes a matching anti-forgery cookie token and form token, used by the second
            // Invoke.
            System.Web.Helpers.AntiForgery.GetTokens(null, out var cookieToken, out var formToken);
            string Invoke(string form)
            {
                Site.Request("/MultifactorConfiguration/SaveConfig", "MultifactorSMSPhone=5550001&MultifactorySMSCarrierDomain=txt.example.net" + form, cookies);
                var controller = Site.Controller<MultifactorConfigurationController>();
                // The invoker runs the action's filters, including anti-forgery validation, which
                // calling SaveConfig directly as above skips.
                controller.ActionInvoker.InvokeAction(controller.ControllerContext, "SaveConfig");
                return HttpContext.Current.Response.RedirectLocation;
            }

            string Phone()
            {
                Site.Request("/MultifactorConfiguration", null, cookies);
                var model = (MultifactorConfigurationModel)((ViewResult)Site.Controller<MultifactorConfigurationController>().Index()).Model;
                return model.EnabledConfigurationModelsByProviders.Values.OfType<SMSConfigurationFormModel>().Single().Phone;
            }

            // Without the tokens the request is rejected before the action runs, so no phone is
            // stored.
            Assert.Throws<HttpAntiForgeryException>(() => Invoke(""));
            Assert.True(String.IsNullOrEmpty(Phone()));
            cookies.Add(new HttpCookie(System.Web.Helpers.AntiForgeryConfig.CookieName, cookieToken));
            // With both tokens the save runs and follows the posted local ReturnUrl.
            Assert.Equal("/Pages", Invoke("&ReturnUrl=%2FPages&__RequestVerificationToken=" + formToken));
            Assert.Equal("5550001", Phone());
            var token = Site.Token(Site.SignIn(user));
            var code = Site.Totp(app.ManualEntryKey, DateTime.UtcNow);
            Assert.IsType<RedirectResult>(Post("Verification", new MultifactorLoginModel { Token = token, MultifactorModeId = 0, SecurityCode = code }));
        }
    }
}
