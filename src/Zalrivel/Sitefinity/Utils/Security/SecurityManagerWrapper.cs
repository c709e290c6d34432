/*
 * Passes every argument unchanged to SecurityManager.AuthenticateUser and returns its
 * UserLoggingReason, with user filled by that call.
 */
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Zalrivel.Sitefinity.Utils.Security.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Security
{
    public class SecurityManagerWrapper : ISecurityManagerWrapper
    {
        public UserLoggingReason AuthenticateUser(string membershipProviderName, string userName, string password, bool persistent, out User user)
        {
            return SecurityManager.AuthenticateUser(membershipProviderName, userName, password, persistent, out user);
        }
    }
}
