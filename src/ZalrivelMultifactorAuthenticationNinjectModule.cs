/*
 * Ninject bindings for this assembly. A convention scan binds every class to all of its interfaces
 * in transient scope, except EmailProvider. EmailProvider is bound to IProvider only under a name,
 * so it is resolved through that name. The authenticator and the QR code generator from external
 * libraries are bound to themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zalrivel.MultifactorAuthentication.Business.Providers;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Google.Authenticator;
using Ninject.Extensions.Conventions;
using Ninject.Modules;
using QRCoder;

namespace Zalrivel.MultifactorAuthentication
{
    public class ZalrivelMultifactorAuthenticationNinjectModule : NinjectModule
    {
        /// <summary>
        /// A new list is built on every read; it names the classes kept out of the convention scan.
        /// </summary>
        private static IList<Type> Excluding
        {
            get
            {
                return new List<Type>
                       {
                           typeof(EmailProvider)
                       };
            }
        }

        public override void Load()
        {
            Kernel.Bind(from =>
            {
                from.From(Assembly.GetExecutingAssembly())
                    .SelectAllClasses()
                    .Excluding(Excluding)
                    .BindAllInterfaces()
                    .Configure(config => config.InTransientScope());
            });
            Bind<TwoFactorAuthenticator>().ToSelf();
            Bind<QRCodeGenerator>().ToSelf();
            // Because EmailProvider is excluded above, this named binding is its only IProvider
            // binding.
            Bind<IProvider>().To<EmailProvider>().Named("Zalrivel.MultifactorAuthentication.Providers.EmailProvider");
        }
    }
}
