/*
 * Finds a multifactor provider by mode, lists the providers that are switched on, and lists the
 * ones a given user has set up.
 */
using Zalrivel.MultifactorAuthentication.Business.Settings;
using System.Collections.Generic;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces
{
    public interface IProviderFactory
    {
        IProvider GetProvider(MultifactorModes mode);
        IList<IProvider> GetEnabledProviders();
        IList<IProvider> GetConfiguredProviders(User user);
    }
}
