/*
 * Contract for loading the list of users for whom multifactor verification is turned off.
 */
using System.Collections.Generic;

namespace Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces
{
    public interface IMfaVerificationDisabledUserReader
    {
        IReadOnlyList<string> GetMfaVerificationDisabledUsers();
    }
}
