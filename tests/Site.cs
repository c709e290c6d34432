using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using Ninject;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Frontend;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Xunit;
using Zalrivel.MultifactorAuthentication;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalrivel.MultifactorAuthentication.Tests
{
    /// <summary>
    /// Runs the module in the stand-in host as a site does, in the test process: Mono's System.Web
    /// takes the test folder for the site (its Web.config is App.config), and each request is made
    /// current through a worker request of its own.
    /// </summary>
    public static class Site
    {
        private const string MailFolder = "/tmp/zalrivel-test-mail";

        static Site()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            Directory.CreateDirectory(MailFolder);
            ZalrivelMultifactorAuthenticationInstaller.PreApplicationStart();
            Bootstrapper.Bootstrap(new[] { typeof(ZalrivelMultifactorAuthenticationModule).Assembly });
        }

        public static T Get<T>() => FrontendModule.Current.DependencyResolver.Get<T>();

        /// <summary>
        /// Makes a GET, or a form POST, the current request, with the cookies given.
        /// </summary>
        public static HttpContext Request(string url, string form = null, HttpCookieCollection cookies = null)
        {
            var parts = url.Split('?');
            var cookie = cookies == null ? null : String.Join("; ", cookies.AllKeys.Select(x => x + "=" + cookies[x].Value));
            return HttpContext.Current = new HttpContext(new WorkerRequest(parts[0].TrimStart('/'), parts.Length > 1 ? parts[1] : "", form, cookie));
        }

        /// <summary>
        /// A controller for the current request, with the widget route that the host maps.
        /// </summary>
        public static T Controller<T>() where T : Controller
        {
            var controller = Get<T>();
            var routes = new RouteCollection();
            routes.MapRoute("Widgets", "{controller}/{action}", new { action = "Index" });
            var routeData = new RouteData();
            routeData.Values["controller"] = typeof(T).Name.Substring(0, typeof(T).Name.Length - "Controller".Length);
            var requestContext = new RequestContext(new HttpContextWrapper(HttpContext.Current), routeData);
            controller.ControllerContext = new ControllerContext(requestContext, controller);
            controller.Url = new UrlHelper(requestContext, routes);
            return controller;
        }

        public static User NewUser(string email = null)
        {
            var name = "user" + Guid.NewGuid().ToString("N");
            return UserManager.GetManager().CreateUser(name, "password", email ?? name + "@example.com");
        }

        /// <summary>
        /// Signs the user in, at /Sitefinity/Login unless another URL is given, and returns where the
        /// site sends them; the response's cookies stay in HttpContext.Current.
        /// </summary>
        public static string SignIn(User user, HttpCookieCollection cookies = null, string url = "/Sitefinity/Login?ReturnUrl=%2FPages")
        {
            Request(url, "", cookies);
            SecurityManager.AuthenticateUser(null, user.UserName, "password", false, out _);
            return HttpContext.Current.Response.RedirectLocation;
        }

        public static string Token(string step1Url) => HttpUtility.ParseQueryString(step1Url.Split('?')[1])["t"];

        /// <summary>
        /// The newest mail to the address, as written to the pickup folder.
        /// </summary>
        public static string MailTo(string address)
        {
            return new DirectoryInfo(MailFolder).GetFiles().OrderByDescending(x => x.LastWriteTimeUtc)
                .Select(x => File.ReadAllText(x.FullName)).First(x => x.Contains("To: " + address));
        }

        public static string CodeMailedTo(string address) => Regex.Match(MailTo(address), @"Token: (\d{6})").Groups[1].Value;

        /// <summary>
        /// The RFC 6238 code of a Base32 key, as an authenticator app computes it.
        /// </summary>
        public static string Totp(string base32Key, DateTime utcTime)
        {
            var bits = String.Concat(base32Key.TrimEnd('=').Select(x => Convert.ToString("ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".IndexOf(x), 2).PadLeft(5, '0')));
            var key = Enumerable.Range(0, bits.Length / 8).Select(x => Convert.ToByte(bits.Substring(x * 8, 8), 2)).ToArray();
            var counter = BitConverter.GetBytes((long)(utcTime - new DateTime(1970, 1, 1)).TotalSeconds / 30).Reverse().ToArray();
            var hash = new HMACSHA1(key).ComputeHash(counter);
            var offset = hash[19] & 0xF;
            return ((((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3]) % 1000000).ToString("D6");
        }

        private class WorkerRequest : SimpleWorkerRequest
        {
            private readonly byte[] _form;
            private readonly string _cookie;

            public WorkerRequest(string page, string query, string form, string cookie)
                : base("/", AppDomain.CurrentDomain.BaseDirectory, page, query, new StringWriter())
            {
                _form = form == null ? null : Encoding.UTF8.GetBytes(form);
                _cookie = cookie;
            }

            public override string GetHttpVerbName() => _form == null ? "GET" : "POST";

            public override string GetKnownRequestHeader(int index)
            {
                switch (index)
                {
                    case HeaderCookie: return _cookie;
                    case HeaderContentType: return _form == null ? null : "application/x-www-form-urlencoded";
                    case HeaderContentLength: return _form?.Length.ToString();
                    default: return null;
                }
            }

            public override byte[] GetPreloadedEntityBody() => _form;

            public override bool IsEntireEntityBodyIsPreloaded() => true;

            public override string MapPath(string virtualPath) => AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
