/*
 * View model for the configuration page. It holds the return URL and one configuration form model
 * for each enabled provider, keyed by that provider.
 */
using System.Collections.Generic;
using Zalrivel.MultifactorAuthentication.Business.Providers;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Mvc.Models
{
    public class MultifactorConfigurationModel
    {
        public string ReturnUrl { get; set; }

        public IDictionary<IProvider, ConfigurationFormModel> EnabledConfigurationModelsByProviders { get; set; }
    }
}
