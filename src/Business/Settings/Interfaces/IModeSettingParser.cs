/*
 * Contract for turning a single settings string of ids into a list of multifactor modes.
 */
using System.Collections.Generic;

namespace Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces
{
    public interface IModeSettingParser
    {
        IList<MultifactorModes> GetListFromIdString(string idString);
    }
}
