/*
 * Read-only view of the module settings: the enabled modes, the URLs and users that skip
 * verification, a global switch that turns verification off, and how many days a passed check is
 * remembered.
 */
using System.Collections.Generic;

namespace Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces
{
    public interface IAppSettings
    {
        IReadOnlyList<MultifactorModes> EnabledModes { get; }
        IReadOnlyList<string> MfaVerificationDisabledUrls { get; }
        IReadOnlyList<string> MfaVerificationDisabledUsers { get; }
        bool MfaVerificationDisabled { get; }
        int RememberMfaDays { get; }
    }
}
