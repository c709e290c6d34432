/*
 * Reads an appSettings entry by key and converts its trimmed text to T with Convert.ChangeType in
 * the invariant culture.
 */
using System;
using System.Configuration;
using System.Globalization;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class AppSettingsStorage : IAppSettingsStorage
    {
        /// <summary>
        /// Returns defaultValue when the key is missing or empty.
        /// </summary>
        public T Get<T>(string key, T defaultValue)
        {
            var value = ConfigurationManager.AppSettings[key];

            if (String.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }

            // Example: " 2.5 " read as double gives 2.5 in any culture; text that cannot be
            // converted throws FormatException instead of giving defaultValue.
            return (T)Convert.ChangeType(value.Trim(), typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
