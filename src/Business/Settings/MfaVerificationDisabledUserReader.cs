/*
 * Returns the emails of users exempt from MFA, read from app settings whose keys start with a
 * fixed prefix, with blank values left out. The list is kept in a static field shared by all
 * instances. Double-checked locking lets one thread fill it, and later calls return it without
 * locking. Setting changes are not seen until the process restarts.
 */
using System.Collections.Generic;
using Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Settings
{
    public class MfaVerificationDisabledUserReader : IMfaVerificationDisabledUserReader
    {
        private const string SettingBase = "Zalrivel_MultifactorAuthentication_MfaVerificationDisabledUser";
        private static List<string> _cachedUsers = null;
        private static object _lock = new object();
        private readonly IAppSettingListReader _appSettingListReader;

        public MfaVerificationDisabledUserReader(IAppSettingListReader appSettingListReader)
        {
            _appSettingListReader = appSettingListReader;
        }
        
        public IReadOnlyList<string> GetMfaVerificationDisabledUsers()
        {
            if (_cachedUsers != null)
            {
                return _cachedUsers;
            }
        
            lock (_lock)
            {
                if (_cachedUsers == null)
                {
                    _cachedUsers = (_appSettingListReader.GetListSetting(SettingBase, "", true)) as List<string>;
                }
            }

            return _cachedUsers;
        }
    }
}
