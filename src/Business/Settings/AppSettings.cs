/*
 * Exposes the multifactor settings read from app settings storage under
 * Zalrivel_MultifactorAuthentication_ keys. Each property reads on access. List settings go to
 * dedicated helpers: IModeSettingParser turns the mode string into MultifactorModes values, and
 * reader interfaces supply the URL and user lists. The shown parser and URL reader keep their
 * first result in static fields for the life of the process.
 */
using Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Zalrivel.MultifactorAuthentication.Business.Settings
{
    public class AppSettings : IAppSettings
    {
        private readonly IAppSettingsStorage _appSettings;
        private readonly IModeSettingParser _modeSettingParser;
        private readonly IMfaVerificationDisabledUrlReader _mfaVerificationDisabledUrlReader;
        private readonly IMfaVerificationDisabledUserReader _mfaVerificationDisabledUserReader;

        public AppSettings(IAppSettingsStorage appSettings, IModeSettingParser modeSettingParser, IMfaVerificationDisabledUrlReader mfaVerificationDisabledUrlReader, IMfaVerificationDisabledUserReader mfaVerificationDisabledUserReader)
        {
            _appSettings = appSettings;
            _modeSettingParser = modeSettingParser;
            _mfaVerificationDisabledUrlReader = mfaVerificationDisabledUrlReader;
            _mfaVerificationDisabledUserReader = mfaVerificationDisabledUserReader;
        }


        public IReadOnlyList<MultifactorModes> EnabledModes
        {
            get
            {
                // The raw string is read on every access, but ModeSettingParser returns the list
                // it parsed first, so a later change to this setting is not reflected while the
                // process runs.
                var modeIdString = this._appSettings.Get<string>("Zalrivel_MultifactorAuthentication_EnabledModes", "");

                var modes = this._modeSettingParser.GetListFromIdString(modeIdString);

                // ToList returns a new list on each access, so changes made to the result never
                // reach the parser's cached list.
                return modes.ToList();
            }
        }

        public IReadOnlyList<string> MfaVerificationDisabledUrls => _mfaVerificationDisabledUrlReader.GetMfaVerificationDisabledUrls();

        public IReadOnlyList<string> MfaVerificationDisabledUsers => _mfaVerificationDisabledUserReader.GetMfaVerificationDisabledUsers();

        public bool MfaVerificationDisabled => this._appSettings.Get<bool>("Zalrivel_MultifactorAuthentication_MfaVerificationDisabled", false);

        /// <summary>
        /// 365 is the fallback value passed to storage for this setting.
        /// </summary>
        public int RememberMfaDays => this._appSettings.Get<int>("Zalrivel_MultifactorAuthentication_RememberMfaDays", 365);
    }
}
