// Stand-in for RazorGenerator.Mvc, which no registry here serves. The real engine serves views that
// RazorGenerator.MsBuild compiles into the assembly; that isn't served either, so this one finds the
// views as .cshtml files under ~/Mvc/Views of the site and lets ASP.NET compile them at run time.
using System.Reflection;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.WebPages;

namespace RazorGenerator.Mvc
{
    public class PrecompiledMvcEngine : RazorViewEngine, IVirtualPathFactory
    {
        public PrecompiledMvcEngine(Assembly assembly)
        {
            ViewLocationFormats = new[] { "~/Mvc/Views/{1}/{0}.cshtml", "~/Mvc/Views/Shared/{0}.cshtml" };
            PartialViewLocationFormats = ViewLocationFormats;
        }

        public bool UsePhysicalViewsIfNewer { get; set; }

        public bool Exists(string virtualPath)
        {
            return HostingEnvironment.VirtualPathProvider.FileExists(virtualPath);
        }

        public object CreateInstance(string virtualPath)
        {
            return BuildManager.CreateInstanceFromVirtualPath(virtualPath, typeof(object));
        }
    }
}
