/*
 * Contract for loading the list of URLs where multifactor verification is turned off.
 */
using System.Collections.Generic;

namespace Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces
{
    public interface IMfaVerificationDisabledUrlReader
    {
        IReadOnlyList<string> GetMfaVerificationDisabledUrls();
    }
}
