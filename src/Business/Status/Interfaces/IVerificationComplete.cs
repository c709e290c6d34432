/*
 * Contract for reading and setting a single flag that marks verification as complete.
 */
namespace Zalrivel.MultifactorAuthentication.Business.Status.Interfaces
{
    public interface IVerificationComplete
    {
        bool GetVerificationComplete();
        void SetVerificationComplete(bool complete);
    }
}
