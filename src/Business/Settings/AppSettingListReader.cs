using System;
using System.Collections.Generic;
using System.Configuration;
using Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Settings
{
    /// <summary>
    /// Reads lists stored as numbered appSettings keys sharing one prefix.
    /// </summary>
    public class AppSettingListReader : IAppSettingListReader
    {
        private readonly IAppSettingsStorage _appSettingsStorage;

        public AppSettingListReader(IAppSettingsStorage appSettingsStorage)
        {
            _appSettingsStorage = appSettingsStorage;
        }
        
        /// <summary>
        /// Gets a list of settings from a settings prefix.
        /// </summary>
        /// <typeparam name="TElementType">The element type of the List.</typeparam>
        /// <param name="settingPrefix">The prefix of the setting.</param>
        /// <param name="defaultElementValue">The default element value.</param>
        /// <param name="excludeDefaults">Whether to exclude the default element value from the list.</param>
        /// <returns>A list of settings.</returns>
        public IList<TElementType> GetListSetting<TElementType>(string settingPrefix, TElementType defaultElementValue = default(TElementType), bool excludeDefaults = false)
        {
            if (string.IsNullOrWhiteSpace(settingPrefix))
            {
                throw new ArgumentNullException(nameof(settingPrefix));
            }

            var settingList = new List<TElementType>();
            foreach (string key in ConfigurationManager.AppSettings)
            {
                if (key.StartsWith(settingPrefix))
                {
                    var value = _appSettingsStorage.Get(key, defaultElementValue);
                    // When excludeDefaults is true, values equal to defaultElementValue are left
                    // out, e.g. blank entries when the default is "".
                    if (!excludeDefaults || !EqualityComparer<TElementType>.Default.Equals(value, defaultElementValue))
                    {
                        settingList.Add(value);
                    }
                }
            }
            
            return settingList;
        }
    }
}
