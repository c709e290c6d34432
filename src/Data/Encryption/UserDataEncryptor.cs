/*
 * Encrypts and decrypts four sensitive string fields of a UserData in place, using AES under one
 * fixed secret: AppSecretToken, VerificationToken, Phone and CarrierDomain. Each field is handled
 * the same way. Blank values are skipped, and IsEncrypted decides whether to act, so Encrypt on an
 * already encrypted field and Decrypt on plain text both leave it as it is. The repository calls
 * Encrypt before writing and Decrypt afterwards, so the caller's object ends with readable values.
 * VerificationTokenExpiration, UserId and CodeValidated are never touched.
 */
using System;
using Zalrivel.MultifactorAuthentication.Data.Encryption.Interfaces;
using Zalrivel.MultifactorAuthentication.Data.Entities;
using Zalrivel.Sitefinity.Utils.Encryption.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Data.Encryption
{
    public class UserDataEncryptor : IUserDataEncryptor
    {
        private const string EncryptionSecret = "<user-data-encryption-secret>";

        private readonly IEncryption _encryption;

        public UserDataEncryptor(IEncryption encryption)
        {
            // A missing encryption service fails at construction rather than on the first field.
            _encryption = encryption ?? throw new ArgumentNullException(nameof(encryption));
        }

        public void Decrypt(UserData userData)
        {
            userData = userData ?? throw new ArgumentNullException(nameof(userData));
            // Only values IsEncrypted recognises are decrypted, so a Phone that is already plain
            // stays unchanged.
            if (!string.IsNullOrWhiteSpace(userData.AppSecretToken) && _encryption.IsEncrypted(userData.AppSecretToken))
            {
                userData.AppSecretToken = _encryption.DecryptStringAES(userData.AppSecretToken, EncryptionSecret);
            }

            if (!string.IsNullOrWhiteSpace(userData.VerificationToken) && _encryption.IsEncrypted(userData.VerificationToken))
            {
                userData.VerificationToken = _encryption.DecryptStringAES(userData.VerificationToken, EncryptionSecret);
            }

            if (!string.IsNullOrWhiteSpace(userData.Phone) && _encryption.IsEncrypted(userData.Phone))
            {
                userData.Phone = _encryption.DecryptStringAES(userData.Phone, EncryptionSecret);
            }

            if (!string.IsNullOrWhiteSpace(userData.CarrierDomain) && _encryption.IsEncrypted(userData.CarrierDomain))
            {
                userData.CarrierDomain = _encryption.DecryptStringAES(userData.CarrierDomain, EncryptionSecret);
            }
        }

        public void Encrypt(UserData userData)
        {
            userData = userData ?? throw new ArgumentNullException(nameof(userData));
            // The negated check keeps a value from being encrypted twice, which a single Decrypt
            // would not fully undo.
            if (!string.IsNullOrWhiteSpace(userData.AppSecretToken) && !_encryption.IsEncrypted(userData.AppSecretToken))
            {
                userData.AppSecretToken = _encryption.EncryptStringAES(userData.AppSecretToken, EncryptionSecret);
            }

            if (!string.IsNullOrWhiteSpace(userData.VerificationToken) && !_encryption.IsEncrypted(userData.VerificationToken))
            {
                userData.VerificationToken = _encryption.EncryptStringAES(userData.VerificationToken, EncryptionSecret);
            }

            if (!string.IsNullOrWhiteSpace(userData.Phone) && !_encryption.IsEncrypted(userData.Phone))
            {
                userData.Phone = _encryption.EncryptStringAES(userData.Phone, EncryptionSecret);
            }

            if (!string.IsNullOrWhiteSpace(userData.CarrierDomain) && !_encryption.IsEncrypted(userData.CarrierDomain))
            {
                userData.CarrierDomain = _encryption.EncryptStringAES(userData.CarrierDomain, EncryptionSecret);
            }
        }
    }
}
