/*
 * Contract for producing a new validation token as a string.
 */
namespace Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces
{
    public interface IValidationTokenGenerator
    {
        string GenerateToken();
    }
}
