/*
 * Makes the one-time tokens sent by email and text message: six characters drawn from the digits
 * 0-9.
 */
using System;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    public class ValidationTokenGenerator : IValidationTokenGenerator
    {
        private readonly IRandomStringGenerator _randomStringGenerator;

        public ValidationTokenGenerator
        (
            IRandomStringGenerator randomStringGenerator
        )
        {
            _randomStringGenerator = randomStringGenerator ?? throw new ArgumentNullException(nameof(randomStringGenerator));
        }

        public string GenerateToken()
        {
            // The token stays a string, so leading zeros survive, as in "004271"; six digits give
            // 1,000,000 possible values.
            return _randomStringGenerator.GetRandomString(6, "0123456789");
        }
    }
}
