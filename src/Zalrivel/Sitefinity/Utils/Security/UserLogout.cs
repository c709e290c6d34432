/*
 * Calls SecurityManager.Logout to sign out the current user.
 */
using Telerik.Sitefinity.Security;
using Zalrivel.Sitefinity.Utils.Security.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Security
{
    public class UserLogout : IUserLogout
    {
        public void LogOut()
        {
            SecurityManager.Logout();
        }
    }
}
