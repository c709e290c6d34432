/*
 * Lets the signed-in user view and save settings for each enabled multifactor provider. Index maps
 * each enabled provider to its form model, built for the current user and the request host.
 * SaveConfig does not use model binding for provider fields. It turns the raw request into a
 * generic dictionary and lets each provider that has a config screen parse and save its own part.
 * It then redirects to a local return URL or back to Index.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Zalrivel.MultifactorAuthentication.Mvc.Models;
using Zalrivel.Sitefinity.Utils.Data;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using Telerik.Sitefinity.Mvc;
using Telerik.Sitefinity.Mvc.ActionFilters;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Claims;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.MultifactorAuthentication.Mvc.Controllers
{
    [ControllerToolboxItem(Name = "ZalrivelMultifactorConfiguration", Title = "Zalrivel Multifactor Configuration", SectionName = "Zalrivel Widgets")]
    [HttpStatusCodeFilter]
    public class MultifactorConfigurationController : Controller
    {
        private readonly IProviderFactory _providerFactory;
        private readonly HttpContextBase _context;
        private readonly UserManager _userManager;
        private readonly IPostedDataHelper _postedDataHelper;
        private readonly ISitefinityManagerFactory _sitefinityManagerFactory;

        public MultifactorConfigurationController(IProviderFactory providerFactory, HttpContextBase context, IPostedDataHelper postedDataHelper, ISitefinityManagerFactory sitefinityManagerFactory)
        {
            _providerFactory = providerFactory;
            _context = context;
            // The UserManager is fetched once, when the controller is built, and is reused by both
            // actions.
            _userManager = sitefinityManagerFactory.GetManager<UserManager>();
            _postedDataHelper = postedDataHelper;
            _sitefinityManagerFactory = sitefinityManagerFactory;
        }

        public ActionResult Index(string returnUrl = "")
        {
            var identity = ClaimsManager.GetCurrentIdentity();
            var user = _userManager.GetUser(identity.UserId);
            var enabledProviders = _providerFactory.GetEnabledProviders();

            var model = new MultifactorConfigurationModel
                        {
                            ReturnUrl = returnUrl,
                            EnabledConfigurationModelsByProviders = enabledProviders.ToDictionary(x => x, x => x.GetConfigurationFormModel(user, _context.Request.Url.Host))
                        };

            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveConfig(MultifactorConfigurationModel model)
        {
            // Permission checks for the dynamic module manager are lifted by this scope while the
            // providers save. The scope is disposed when the using block ends, including on the
            // redirect returns.
            using (new NoSecurityScope(_sitefinityManagerFactory.GetManager<Telerik.Sitefinity.DynamicModules.DynamicModuleManager>()))
            {
                var enabledProviders = _providerFactory.GetEnabledProviders();
                var identity = ClaimsManager.GetCurrentIdentity();
                var user = _userManager.GetUser(identity.UserId);
                // Provider fields are not part of MultifactorConfigurationModel; they are read
                // from the raw posted request.
                var genericPostData = _postedDataHelper.BuildGenericPostDataFromRequest(_context.Request);

                foreach (var provider in enabledProviders)
                {
                    // Providers without a config screen are skipped, so their saved settings stay
                    // as they were.
                    if (provider.HasConfigScreen)
                    {
                        var configurationData = provider.ReadConfigurationFromDictionary(genericPostData);
                        provider.SaveConfiguration(user, configurationData);
                    }
                }

                // The same rule as the login controller: only a non-blank local URL is followed,
                // and any other value returns to Index.
                if (!String.IsNullOrWhiteSpace(model.ReturnUrl) && Url.IsLocalUrl(model.ReturnUrl))
                {
                    return Redirect(model.ReturnUrl);
                }

                return RedirectToAction("Index");
            }
        }
    }
}
