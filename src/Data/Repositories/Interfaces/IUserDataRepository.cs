/*
 * Repository for UserData records that adds a lookup by user id and a save method to the shared
 * IRepository contract.
 */
using System;
using Zalrivel.MultifactorAuthentication.Data.Entities;
using Zalrivel.Sitefinity.Utils.Data.Repositories.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Data.Repositories.Interfaces
{
    public interface IUserDataRepository : IRepository<UserData>
    {
        UserData FindByUserId(Guid userId);

        void Save(UserData userData);
    }
}
