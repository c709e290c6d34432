using System;
using System.Linq;
using Zalrivel.MultifactorAuthentication.Data.Entities;

namespace Zalrivel.MultifactorAuthentication.Data.Repositories
{
    public partial class UserDataRepository
    {
        /// <summary>
        /// Returns the user's data, decrypted, or null when the user has none.
        /// </summary>
        public UserData FindByUserId(Guid userId)
        {
            var content = GetItems().FirstOrDefault(x => x.GetValue<Guid>("UserId") == userId);

            if (content == null)
            {
                return null;
            }

            var userData = _userDataFactory.Create(content);
            _userDataEncryptor.Decrypt(userData);

            return userData;
        }
    }
}
