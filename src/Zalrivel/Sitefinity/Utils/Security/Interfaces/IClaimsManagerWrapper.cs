/*
 * Gives the current SitefinityIdentity from Sitefinity's claims.
 */
using Telerik.Sitefinity.Security.Claims;

namespace Zalrivel.Sitefinity.Utils.Security.Interfaces
{
    public interface IClaimsManagerWrapper
    {
        SitefinityIdentity GetCurrentIdentity();
    }
}
