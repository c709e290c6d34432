/*
 * Contract for parsing a token string into a UserInfoToken and checking whether it is valid.
 */
namespace Zalrivel.MultifactorAuthentication.Business.Status.Interfaces
{
    public interface ITokenParser
    {
        UserInfoToken ParseToken(string token);
        bool ValidateToken(UserInfoToken token);
    }
}
