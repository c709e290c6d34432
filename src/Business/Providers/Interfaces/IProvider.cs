/*
 * Contract for one multifactor method, identified by its MultifactorModes value. A provider states
 * whether it has a configuration screen and reads, parses, saves and resets each user's
 * configuration. The configuration can be built from a dictionary that maps each key to an array
 * of strings. PrepareUserTest takes the site title and the request IP, and Validate then checks
 * the code the user enters.
 */
using Zalrivel.MultifactorAuthentication.Business.Settings;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces
{
    public interface IProvider
    {
        bool HasConfigScreen { get; }
        string Title { get; }
        MultifactorModes Mode { get; }

        bool IsConfigured(User user);
        ConfigurationFormModel GetConfigurationFormModel(User user, string domain);
        ConfigurationBase GetConfiguration(User user);
        ConfigurationBase ReadConfigurationFromDictionary(System.Collections.Generic.IDictionary<string, string[]> configurationData);
        void SaveConfiguration(User user, ConfigurationBase configuration);
        void ResetConfiguration(User user);
        void PrepareUserTest(User user, string siteTitle, string requestIp);
        bool Validate(User user, string code);
    }
}
