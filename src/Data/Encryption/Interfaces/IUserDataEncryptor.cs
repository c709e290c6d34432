/*
 * Encrypts or decrypts a UserData object in place, since neither method returns a value.
 */
using Zalrivel.MultifactorAuthentication.Data.Entities;

namespace Zalrivel.MultifactorAuthentication.Data.Encryption.Interfaces
{
    public interface IUserDataEncryptor
    {
        void Encrypt(UserData userData);
        void Decrypt(UserData userData);
    }
}
