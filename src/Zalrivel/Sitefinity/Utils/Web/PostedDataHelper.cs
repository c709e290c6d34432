/*
 * Turns a request's form into a dictionary holding every value for each key, which GetString and
 * GetBool then read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class PostedDataHelper : IPostedDataHelper
    {
        public IDictionary<string, string[]> BuildGenericPostDataFromRequest(HttpRequestBase request)
        {
            request = request ?? throw new ArgumentNullException(nameof(request));

            // AllKeys can hold null for a value posted without a name; such entries are dropped,
            // since a dictionary key cannot be null.
            return request.Form.AllKeys.Where(x => x != null).ToDictionary(x => x, x => request.Form.GetValues(x));
        }

        public string GetString(IDictionary<string, string[]> data, string key, string defaultValue)
        {
            return data.TryGetValue(key, out var values) && values.Length > 0 ? values[0] : defaultValue;
        }

        /// <summary>
        /// True when any value of the key is "true": a checkbox drawn by MVC posts a hidden "false"
        /// beside it.
        /// </summary>
        public bool GetBool(IDictionary<string, string[]> data, string key, bool defaultValue)
        {
            if (!data.TryGetValue(key, out var values))
            {
                return defaultValue;
            }

            // A key that is present but has no "true" value gives false, not defaultValue;
            // Boolean.TryParse ignores case, so "True" counts.
            return values.Any(x => Boolean.TryParse(x, out var value) && value);
        }
    }
}
