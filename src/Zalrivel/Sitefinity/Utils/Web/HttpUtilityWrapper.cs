/*
 * Passes on HttpUtility.UrlEncode, which writes spaces as '+' and returns null for null.
 */
using System.Web;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class HttpUtilityWrapper : IHttpUtilityWrapper
    {
        public string UrlEncode(string value)
        {
            return HttpUtility.UrlEncode(value);
        }
    }
}
