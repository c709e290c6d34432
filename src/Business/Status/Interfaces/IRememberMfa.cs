/*
 * Records and queries, by email address, whether a user has passed multifactor verification.
 */
namespace Zalrivel.MultifactorAuthentication.Business.Status.Interfaces
{
    public interface IRememberMfa
    {
        void SetMfaPassed(string email);
        bool GetIsMfaPassed(string email);
    }
}
