using System.Collections.Generic;
using System.Web;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    /// <summary>
    /// Reads posted form values; each key may carry several values.
    /// </summary>
    public interface IPostedDataHelper
    {
        IDictionary<string, string[]> BuildGenericPostDataFromRequest(HttpRequestBase request);
        string GetString(IDictionary<string, string[]> data, string key, string defaultValue);
        bool GetBool(IDictionary<string, string[]> data, string key, bool defaultValue);
    }
}
