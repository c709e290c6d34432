// Part of the stand-in for the Sitefinity host, which can't be had here: what a site's web.config
// starts, once per application (the users of ~/App_Data/Users.txt, the bootstrap, MVC controllers
// from the front end's kernel, routes for attribute-routed controllers and for widgets), and the
// host's own plain pages: /, /Sitefinity, /Sitefinity/Login and /Sitefinity/Signout.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using Ninject;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Frontend;
using Telerik.Sitefinity.Mvc;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Claims;

namespace Telerik.Sitefinity.Mvc
{
    /// <summary>
    /// Makes a controller a widget that pages can hold.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ControllerToolboxItemAttribute : Attribute
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string SectionName { get; set; }
    }
}

namespace Telerik.Sitefinity.Mvc.ActionFilters
{
    /// <summary>
    /// Lets a widget's status code reach the page; here each controller answers for itself.
    /// </summary>
    public sealed class HttpStatusCodeFilterAttribute : ActionFilterAttribute
    {
    }
}

namespace Telerik.Sitefinity.Web
{
    public class SitefinityHttpModule : IHttpModule
    {
        private static readonly object Lock = new object();
        private static bool _started;

        public void Init(HttpApplication context)
        {
            lock (Lock)
            {
                if (!_started)
                {
                    _started = true;
                    Start();
                }
            }

            context.BeginRequest += (sender, e) => ServeHostPage(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }

        private static void Start()
        {
            var users = HostingEnvironment.MapPath("~/App_Data/Users.txt");
            foreach (var fields in File.ReadAllLines(users).Select(x => x.Split(' ')).Where(x => x.Length == 3))
            {
                UserManager.GetManager().CreateUser(fields[0], fields[1], fields[2]);
            }

            var assemblies = BuildManager.GetReferencedAssemblies().Cast<Assembly>().ToList();
            Bootstrapper.Bootstrap(assemblies);

            var kernel = FrontendModule.Current.DependencyResolver;
            ControllerBuilder.Current.SetControllerFactory(new KernelControllerFactory(kernel));
            RouteTable.Routes.MapMvcAttributeRoutes();
            var widgets = assemblies.Where(x => x.IsDefined(typeof(Frontend.ControllerContainerAttribute)))
                .SelectMany(x => x.GetExportedTypes())
                .Where(x => x.IsDefined(typeof(ControllerToolboxItemAttribute)))
                .Select(x => x.Name.Substring(0, x.Name.Length - "Controller".Length));
            RouteTable.Routes.MapRoute("Widgets", "{controller}/{action}", new { action = "Index" },
                new { controller = String.Join("|", widgets) });
        }

        private static void ServeHostPage(HttpContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var returnUrl = request.QueryString["ReturnUrl"];
            switch (request.Path.TrimEnd('/').ToLowerInvariant())
            {
                case "":
                    Write(response, "Home", "<a href=\"/Sitefinity\">Sitefinity</a>");
                    break;
                case "/sitefinity":
                    var user = UserManager.GetManager().GetUser(ClaimsManager.GetCurrentIdentity().UserId);
                    if (user == null)
                    {
                        response.Redirect("/Sitefinity/Login?ReturnUrl=%2FSitefinity", false);
                        break;
                    }

                    Write(response, "Sitefinity", "Signed in as " + HttpUtility.HtmlEncode(user.UserName)
                        + ". <a href=\"/Sitefinity/Signout\">Sign out</a>");
                    break;
                case "/sitefinity/login":
                    var error = "";
                    if (request.HttpMethod == "POST")
                    {
                        if (SecurityManager.AuthenticateUser(null, request.Form["UserName"], request.Form["Password"], false, out _) == UserLoggingReason.Success)
                        {
                            // A subscriber to the login may have sent the user on already.
                            if (!response.IsRequestBeingRedirected)
                            {
                                response.Redirect(returnUrl != null && returnUrl.StartsWith("/") ? returnUrl : "/Sitefinity", false);
                            }

                            break;
                        }

                        error = "<p>Invalid user name or password.</p>";
                    }

                    Write(response, "Login", error + "<form method=\"post\"><input name=\"UserName\" placeholder=\"User name\">"
                        + "<input name=\"Password\" type=\"password\" placeholder=\"Password\"><button>Log in</button></form>");
                    break;
                case "/sitefinity/signout":
                    SecurityManager.Logout();
                    response.Redirect("/Sitefinity/Login", false);
                    break;
                default:
                    return;
            }

            context.ApplicationInstance.CompleteRequest();
        }

        private static void Write(HttpResponse response, string title, string body)
        {
            response.ContentType = "text/html";
            response.Write("<!DOCTYPE html><html><head><title>" + title + "</title></head><body><h1>" + title + "</h1>" + body + "</body></html>");
        }

        private class KernelControllerFactory : DefaultControllerFactory
        {
            private readonly IKernel _kernel;

            public KernelControllerFactory(IKernel kernel)
            {
                _kernel = kernel;
            }

            protected override IController GetControllerInstance(RequestContext requestContext, Type controllerType)
            {
                return controllerType == null ? base.GetControllerInstance(requestContext, controllerType) : (IController)_kernel.Get(controllerType);
            }
        }
    }
}
