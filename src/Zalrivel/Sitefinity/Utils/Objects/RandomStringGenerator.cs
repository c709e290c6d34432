/*
 * Fills a string of the requested length, one character per 32-bit value from the cryptographic
 * RandomNumberGenerator, mapping each accepted value to a character by its remainder.
 */
using System;
using System.Security.Cryptography;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Objects
{
    public class RandomStringGenerator : IRandomStringGenerator
    {
        public string GetRandomString(int length, string characters)
        {
            if (String.IsNullOrEmpty(characters))
            {
                throw new ArgumentNullException(nameof(characters));
            }

            // Random values past the last whole run of the characters are drawn again, so that each
            // character is as likely as the others.
            var limit = UInt32.MaxValue - UInt32.MaxValue % (uint)characters.Length;
            var buffer = new byte[4];
            // A length of 0 gives an empty string; a negative length throws OverflowException
            // here.
            var result = new char[length];

            using (var random = RandomNumberGenerator.Create())
            {
                for (var i = 0; i < length; i++)
                {
                    uint value;
                    do
                    {
                        random.GetBytes(buffer);
                        value = BitConverter.ToUInt32(buffer, 0);
                    }
                    while (value >= limit);

                    // Example: with 10 characters, MaxValue % 10 is 5, so limit is 4294967290 and
                    // each character gets exactly 429496729 of the accepted values.
                    result[i] = characters[(int)(value % (uint)characters.Length)];
                }
            }

            return new string(result);
        }
    }
}
