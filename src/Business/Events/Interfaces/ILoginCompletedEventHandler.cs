/*
 * Contract for reacting to Sitefinity's login-completed event once a sign-in finishes.
 */
using Telerik.Sitefinity.Web.Events;

namespace Zalrivel.MultifactorAuthentication.Business.Events.Interfaces
{
    public interface ILoginCompletedEventHandler
    {
        void LoginCompleted(ILoginCompletedEvent evt);
    }
}
