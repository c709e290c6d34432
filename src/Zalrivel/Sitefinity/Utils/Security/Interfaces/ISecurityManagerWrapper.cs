/*
 * Signs a user in by provider, name and password, giving the outcome as a UserLoggingReason and
 * the user through out.
 */
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Security.Interfaces
{
    public interface ISecurityManagerWrapper
    {
        UserLoggingReason AuthenticateUser(string membershipProviderName, string userName, string password, bool persistent, out User user);
    }
}
