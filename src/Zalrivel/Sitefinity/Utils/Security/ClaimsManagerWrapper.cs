/*
 * Passes on ClaimsManager.GetCurrentIdentity so that callers can reach the current Sitefinity
 * identity through IClaimsManagerWrapper.
 */
using Telerik.Sitefinity.Security.Claims;
using Zalrivel.Sitefinity.Utils.Security.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Security
{
    public class ClaimsManagerWrapper : IClaimsManagerWrapper
    {
        public SitefinityIdentity GetCurrentIdentity()
        {
            return ClaimsManager.GetCurrentIdentity();
        }
    }
}
