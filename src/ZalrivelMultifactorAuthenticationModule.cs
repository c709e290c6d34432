/*
 * Sitefinity module that has no managers, no configuration section and no install data, and uses
 * the dashboard as its landing page. Its one piece of work is in Initialize. Once the bootstrapper
 * has finished, it subscribes to login-completed events and passes each one to a handler resolved
 * from the front-end dependency resolver. Handler exceptions are logged and do not leave the
 * subscription.
 */
using System;

using Google.Authenticator;
using Ninject;

using QRCoder;

using RazorGenerator.Mvc;

using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.Frontend;
using Telerik.Sitefinity.Services;
using Telerik.Sitefinity.Services.Events;
using Telerik.Sitefinity.Web.Events;
using Zalrivel.MultifactorAuthentication.Business.Events.Interfaces;

namespace Zalrivel.MultifactorAuthentication
{
    public class ZalrivelMultifactorAuthenticationModule : ModuleBase
    {
        #region Constants
        public const string ModuleName = "ZalrivelMultifactorAuthenticationModule";
        internal const string ModuleTitle = "Zalrivel Multifactor Authentication";
        internal const string ModuleDescription = "Provides two factor authentication functionality.";
        internal const string ModuleVirtualPath = "~/ZalrivelMultifactorAuthentication/";
        #endregion Constants

        #region SF module implementation
        /// <summary>
        /// Gets the landing page id.
        /// </summary>
        /// <value>
        /// The landing page id.
        /// </value>
        public override Guid LandingPageId
        {
            get
            {
                return SiteInitializer.DashboardPageNodeId;
            }
        }

        /// <summary>
        /// Gets the managers.
        /// </summary>
        /// <value>
        /// The managers.
        /// </value>
        public override Type[] Managers
        {
            get
            {
                // An empty array declares no managers for this module.
                return new Type[0];
            }
        }

        /// <summary>
        /// Initializes the service with specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public override void Initialize(ModuleSettings settings)
        {
            base.Initialize(settings);
            // Subscribing is deferred until Bootstrapped fires, and the front-end resolver is read
            // at that point.
            Bootstrapper.Bootstrapped += (o, e) =>
            {
                var kernel = FrontendModule.Current.DependencyResolver;
                EventHub.Subscribe<ILoginCompletedEvent>((x) =>
                {
                    try
                    {
                        // The handler is resolved anew for each event, not once at subscription.
                        kernel.Get<ILoginCompletedEventHandler>().LoginCompleted(x);
                    }
                    catch(Exception ex)
                    {
                        // The exception is logged and swallowed, so a handler failure is not
                        // raised into the code that publishes the event.
                        Log.Write(ex);
                    }
                });
            };
        }

        /// <summary>
        /// Installs data/configuration for the specified initializer.
        /// </summary>
        /// <param name="initializer">The initializer.</param>
        public override void Install(SiteInitializer initializer)
        {
        }
        #endregion SF module implementation

        #region Overrides
        protected override Telerik.Sitefinity.Configuration.ConfigSection GetModuleConfig()
        {
            // Null means the module has no configuration section of its own.
            return null;
        }
        #endregion Overrides
    }
}
