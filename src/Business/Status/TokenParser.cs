using System;
using System.Text;
using System.Web.Security;
using Zalrivel.MultifactorAuthentication.Business.Status.Interfaces;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Status
{
    public class TokenParser : ITokenParser
    {
        private readonly IJsonProvider _jsonProvider;

        public TokenParser(IJsonProvider jsonProvider)
        {
            _jsonProvider = jsonProvider;
        }

        public UserInfoToken ParseToken(string token)
        {
            var tokenBytes = Convert.FromBase64String(token);
            var tokenJsonBytes = MachineKey.Unprotect(tokenBytes, "User ID");
            var tokenJson = Encoding.UTF8.GetString(tokenJsonBytes);
            return _jsonProvider.Decode<UserInfoToken>(tokenJson);
        }

        public bool ValidateToken(UserInfoToken token)
        {
            return token != null && token.ExpirationUtc > DateTime.UtcNow;
        }
    }
}
