/*
 * Loads a URL list setting once and serves it from a static cache shared by every instance, using
 * double-checked locking.
 */
using System.Collections.Generic;
using Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Settings
{
    public class MfaVerificationDisabledUrlReader : IMfaVerificationDisabledUrlReader
    {
        private static List<string> _cachedUrls = null;
        private static object _lock = new object();

        private const string SettingBase = "Zalrivel_MultifactorAuthentication_MfaVerificationDisabledUrl";

        private readonly IAppSettingListReader _appSettingListReader;

        public MfaVerificationDisabledUrlReader(IAppSettingListReader appSettingListReader)
        {
            _appSettingListReader = appSettingListReader;
        }

        public IReadOnlyList<string> GetMfaVerificationDisabledUrls()
        {
            // Once the list is loaded, callers take this path without locking.
            if (_cachedUrls != null)
            {
                return _cachedUrls;
            }

            lock (_lock)
            {
                // The check is repeated inside the lock, so threads that waited do not read the
                // setting again.
                if (_cachedUrls == null)
                {
                    // A change to the setting after this first load is not picked up while the
                    // process runs.
                    _cachedUrls = _appSettingListReader.GetListSetting<string>(SettingBase, "", true) as List<string>;
                }
            }
            

            return _cachedUrls;
        }
    }
}
