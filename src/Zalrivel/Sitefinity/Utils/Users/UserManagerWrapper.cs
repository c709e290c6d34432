/*
 * Holds one UserManager, taken from the manager factory at construction with no provider or
 * transaction name, and sends every call to it. Lookups, password checks and SaveChanges therefore
 * all run on that one manager, so edits to a User loaded here are committed through this wrapper's
 * SaveChanges.
 */
using System;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Zalrivel.Sitefinity.Utils.Users.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Users
{
    public class UserManagerWrapper : IUserManagerWrapper
    {
        private readonly UserManager _userManager;

        public UserManagerWrapper(ISitefinityManagerFactory sitefinityManagerFactory)
        {
            _userManager = sitefinityManagerFactory.GetManager<UserManager>();
        }

        public User GetUser(Guid userId)
        {
            return _userManager.GetUser(userId);
        }

        public User GetUser(string userName)
        {
            return _userManager.GetUser(userName);
        }

        public bool ValidateUser(string userName, string password)
        {
            return _userManager.ValidateUser(userName, password);
        }

        public void SaveChanges()
        {
            _userManager.SaveChanges();
        }
    }
}
