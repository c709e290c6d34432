/*
 * Contract for checking a token the user holds against that user's stored data.
 */
using Telerik.Sitefinity.Security.Model;
using Zalrivel.MultifactorAuthentication.Data.Entities;

namespace Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces
{
    public interface ISavedTokenValidator
    {
        bool ValidateToken(UserData userData, string userToken);
    }
}
