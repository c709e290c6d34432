/*
 * Finds users by id or name, checks passwords, and commits changes made to users.
 */
using System;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Users.Interfaces
{
    public interface IUserManagerWrapper
    {
        User GetUser(Guid userId);
        User GetUser(string userName);
        bool ValidateUser(string userName, string password);
        void SaveChanges();
    }
}
