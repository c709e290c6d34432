// Part of the stand-in for the Sitefinity host, which can't be had here: its modules, events and
// start sequence, plainly, as far as a module needs them to load and run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using Ninject;
using Ninject.Modules;
using Telerik.Sitefinity.Configuration;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.Frontend;
using Telerik.Sitefinity.Services;

namespace Telerik.Sitefinity.Abstractions
{
    public class SiteInitializer
    {
        public static readonly Guid DashboardPageNodeId = new Guid("f669d9a7-009d-4d83-ddaa-000000000002");
    }

    public static class Log
    {
        public static void Write(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Bootstrapper
    {
        public static event EventHandler<ExecutedEventArgs> Initialized;

        public static event EventHandler<EventArgs> Bootstrapped;

        /// <summary>
        /// Starts the site: lets modules register, starts the registered ones, builds the front end's
        /// kernel from the Ninject modules of the widget assemblies, then reports the site bootstrapped.
        /// </summary>
        public static void Bootstrap(IEnumerable<Assembly> assemblies)
        {
            Initialized?.Invoke(null, new ExecutedEventArgs("RegisterRoutes"));

            var modules = ConfigManager.GetManager().GetSection<SystemConfig>().ApplicationModules.Elements;
            foreach (var settings in modules.Where(x => x.StartupType == StartupType.OnApplicationStart).ToList())
            {
                ((ModuleBase)Activator.CreateInstance(Type.GetType(settings.Type, true))).Initialize(new ModuleSettings());
            }

            var ninjectModules = assemblies.Where(x => x.IsDefined(typeof(ControllerContainerAttribute)))
                .SelectMany(x => x.GetExportedTypes())
                .Where(x => typeof(NinjectModule).IsAssignableFrom(x) && !x.IsAbstract)
                .Select(x => (INinjectModule)Activator.CreateInstance(x));
            var kernel = new StandardKernel(ninjectModules.ToArray());
            kernel.Bind<HttpContextBase>().ToMethod(x => new HttpContextWrapper(HttpContext.Current));
            kernel.Bind<HttpRequestBase>().ToMethod(x => new HttpRequestWrapper(HttpContext.Current.Request));
            FrontendModule.Current = new FrontendModule(kernel);

            Bootstrapped?.Invoke(null, EventArgs.Empty);
        }
    }
}

namespace Telerik.Sitefinity.Data
{
    public class ExecutedEventArgs : EventArgs
    {
        public ExecutedEventArgs(string commandName)
        {
            CommandName = commandName;
        }

        public string CommandName { get; }
    }
}

namespace Telerik.Sitefinity.Services
{
    using Telerik.Sitefinity.Abstractions;
    using Telerik.Sitefinity.Services.Events;

    public class ModuleSettings
    {
    }

    public abstract class ModuleBase
    {
        public abstract Guid LandingPageId { get; }

        public abstract Type[] Managers { get; }

        public virtual void Initialize(ModuleSettings settings)
        {
        }

        public abstract void Install(SiteInitializer initializer);

        protected abstract ConfigSection GetModuleConfig();
    }

    public static class EventHub
    {
        private static readonly List<Action<IEvent>> Handlers = new List<Action<IEvent>>();

        public static void Subscribe<TEvent>(Action<TEvent> handler) where TEvent : IEvent
        {
            lock (Handlers)
            {
                Handlers.Add(x =>
                {
                    if (x is TEvent evt)
                    {
                        handler(evt);
                    }
                });
            }
        }

        public static void Raise(IEvent evt)
        {
            Action<IEvent>[] handlers;
            lock (Handlers)
            {
                handlers = Handlers.ToArray();
            }

            foreach (var handler in handlers)
            {
                handler(evt);
            }
        }
    }

    public static class SystemManager
    {
        /// <summary>
        /// This host has no page editor, so pages are never shown in design mode.
        /// </summary>
        public static bool IsDesignMode => false;
    }
}

namespace Telerik.Sitefinity.Services.Events
{
    public interface IEvent
    {
    }
}

namespace Telerik.Sitefinity.Frontend
{
    /// <summary>
    /// Marks an assembly that holds widgets; the front end loads its Ninject modules.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ControllerContainerAttribute : Attribute
    {
    }

    public class FrontendModule
    {
        public FrontendModule(IKernel dependencyResolver)
        {
            DependencyResolver = dependencyResolver;
        }

        public static FrontendModule Current { get; internal set; }

        public IKernel DependencyResolver { get; }
    }
}
