/*
 * URL-encodes a string for use in a query string.
 */
namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface IHttpUtilityWrapper
    {
        string UrlEncode(string value);
    }
}
