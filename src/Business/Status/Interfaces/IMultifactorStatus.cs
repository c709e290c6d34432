/*
 * Contract for recording, for each user, whether the multifactor check succeeded, and reading that
 * result back.
 */
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.MultifactorAuthentication.Business.Status.Interfaces
{
    public interface IMultifactorStatus
    {
        void SetSuccess(bool success, User user);

        bool GetSuccess(User user);
    }
}
