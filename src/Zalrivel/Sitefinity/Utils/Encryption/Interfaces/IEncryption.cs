namespace Zalrivel.Sitefinity.Utils.Encryption.Interfaces
{
    /// <summary>
    /// AES encryption of text with a key made from a secret.
    /// </summary>
    public interface IEncryption
    {
        /// <summary>
        /// Tells text made by EncryptStringAES from plain text.
        /// </summary>
        bool IsEncrypted(string value);
        string EncryptStringAES(string plainText, string secret);
        string DecryptStringAES(string cipherText, string secret);
    }
}
