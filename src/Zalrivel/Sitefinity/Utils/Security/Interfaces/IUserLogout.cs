/*
 * Ends the current user's Sitefinity sign-in.
 */
namespace Zalrivel.Sitefinity.Utils.Security.Interfaces
{
    public interface IUserLogout
    {
        void LogOut();
    }
}
