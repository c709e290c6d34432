/*
 * Adds this module to Sitefinity's ApplicationModules configuration. PreApplicationStart only
 * attaches a handler to Bootstrapper.Initialized. When the RegisterRoutes command runs, the
 * handler adds an entry that starts the module on application start, if no entry with the module
 * name exists yet, and saves the section. An existing entry leaves the configuration untouched, so
 * later starts add no duplicates.
 */
using System;
using System.Linq;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Configuration;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.Services;

namespace Zalrivel.MultifactorAuthentication
{
    public static class ZalrivelMultifactorAuthenticationInstaller
    {
        public static void PreApplicationStart()
        {
            // This must be attached before the bootstrapper raises Initialized, or the
            // registration never runs.
            Bootstrapper.Initialized += OnBootstrapperInitialized;
        }

        private static void OnBootstrapperInitialized(object sender, ExecutedEventArgs e)
        {
            // Initialized is raised for several commands; only RegisterRoutes triggers
            // registration.
            if (e.CommandName == "RegisterRoutes")
            {
                RegisterModule();
            }
        }

        private static void RegisterModule()
        {
            var configManager = ConfigManager.GetManager();
            var appSettings = configManager.GetSection<SystemConfig>().ApplicationModules;

            // Register Multifactor Authentication module
            if (!appSettings.Elements.Any(el => el.GetKey().Equals(ZalrivelMultifactorAuthenticationModule.ModuleName)))
            {
                // The type is stored as an assembly-qualified name, so Sitefinity can load the
                // module class from configuration.
                appSettings.Add(ZalrivelMultifactorAuthenticationModule.ModuleName, new AppModuleSettings(appSettings)
                                                                                    {
                                                                                        Name = ZalrivelMultifactorAuthenticationModule.ModuleName,
                                                                                        Title = ZalrivelMultifactorAuthenticationModule.ModuleTitle,
                                                                                        Description = ZalrivelMultifactorAuthenticationModule.ModuleDescription,
                                                                                        Type = typeof(ZalrivelMultifactorAuthenticationModule).AssemblyQualifiedName,
                                                                                        StartupType = StartupType.OnApplicationStart
                                                                                    });
                // Saving the section persists the new entry.
                configManager.SaveSection(appSettings.Section);
            }
        }
    }
}
