// Stand-in for WebActivatorEx, which no registry here serves: once the application has started, on
// its first request (so that HttpContext.Current is set), it runs every PostApplicationStartMethod
// of the site's assemblies.
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;

[assembly: PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace WebActivatorEx
{
    /// <summary>
    /// WebActivatorEx's attribute also has an Order property that sets the order of the calls; this
    /// one has none, so the methods run in the order the assemblies and attributes are listed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PostApplicationStartMethodAttribute : Attribute
    {
        public PostApplicationStartMethodAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; }

        public string MethodName { get; }
    }

    public static class ActivationManager
    {
        public static void Run()
        {
            HttpApplication.RegisterModule(typeof(StartMethodCallingModule));
        }
    }

    public class StartMethodCallingModule : IHttpModule
    {
        private static readonly object Lock = new object();
        private static bool _started;

        public void Init(HttpApplication context)
        {
            context.BeginRequest += (sender, e) =>
            {
                lock (Lock)
                {
                    if (_started)
                    {
                        return;
                    }

                    _started = true;
                    foreach (var attribute in BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                                 .SelectMany(x => x.GetCustomAttributes<PostApplicationStartMethodAttribute>()))
                    {
                        attribute.Type.GetMethod(attribute.MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
                    }
                }
            };
        }

        /// <summary>
        /// WebActivatorEx's module runs the ApplicationShutdownMethod methods when its last
        /// instance is disposed; this Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
