/*
 * Selects multifactor providers from an injected list, using the modes enabled in app settings.
 * GetEnabledProviders keeps the providers whose Mode is enabled and sorts them by the mode's
 * numeric value. GetConfiguredProviders narrows that list to the providers the user has set up.
 * GetProvider looks up a mode across the whole list, whether or not it is enabled.
 */
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Settings;
using Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    public class ProviderFactory : IProviderFactory
    {
        private readonly IList<IProvider> _providers;

        private readonly IAppSettings _appSettings;

        public ProviderFactory(IList<IProvider> providers, IAppSettings appSettings)
        {
            _providers = providers ?? throw new ArgumentNullException(nameof(providers));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
        }

        public IList<IProvider> GetConfiguredProviders(User user)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            return this.GetEnabledProviders().Where(x => x.IsConfigured(user)).ToList();
        }

        public IList<IProvider> GetEnabledProviders()
        {
            var modes = _appSettings.EnabledModes;

            // Sorting by the enum's integer gives a fixed order whatever the registration order;
            // two providers that share a mode are both returned.
            return this._providers.Where(x => modes.Contains(x.Mode)).OrderBy(x => (int)x.Mode).ToList();
        }

        public IProvider GetProvider(MultifactorModes mode)
        {
            var provider = this._providers.FirstOrDefault(x => x.Mode == mode);

            // The first registered provider for a mode wins; an unknown mode throws, for example
            // "Invalid mode (7)".
            if (provider == null)
            {
                throw new ArgumentException(String.Format("Invalid mode ({0})", (int)mode));
            }

            return provider;
        }
    }
}
