/*
 * Reads and writes the CodeValidated flag on a user's UserData record through the repository.
 * GetSuccess returns false when no record exists. SetSuccess updates the existing record, or
 * creates one titled with the user name. It then saves and commits inside a scope without security
 * checks, bound to the repository's dynamic module manager.
 */
using System;
using Zalrivel.MultifactorAuthentication.Business.Status.Interfaces;
using Zalrivel.MultifactorAuthentication.Data.Entities;
using Zalrivel.MultifactorAuthentication.Data.Repositories.Interfaces;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.MultifactorAuthentication.Business.Status
{
    public class MultifactorStatus : IMultifactorStatus
    {
        private readonly IUserDataRepository _userDataRepo;
        private readonly INoSecurityScopeFactory _noSecurityScopeFactory;

        public MultifactorStatus(IUserDataRepository userDataRepo, INoSecurityScopeFactory noSecurityScopeFactory)
        {
            _userDataRepo = userDataRepo;
            _noSecurityScopeFactory = noSecurityScopeFactory;
        }

        public bool GetSuccess(User user)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));
            var userData = _userDataRepo.FindByUserId(user.Id);
            return userData != null && userData.CodeValidated;
        }

        public void SetSuccess(bool success, User user)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));
            var userData = _userDataRepo.FindByUserId(user.Id);
            using (_noSecurityScopeFactory.GetNoSecurityScope(_userDataRepo.DynamicModuleManager))
            {
                if (userData != null)
                {
                    userData.CodeValidated = success;
                }
                else
                {
                    // UserId is what FindByUserId matches on later calls; the repository's Save
                    // fills in Id and MasterId for the new item.
                    userData = new UserData
                    {
                        CodeValidated = success,
                        UserId = user.Id,
                        Title = user.UserName
                    };
                }

                // Save encrypts, publishes and then decrypts the entity. SaveChanges follows it
                // inside the same scope.
                _userDataRepo.Save(userData);
                _userDataRepo.SaveChanges();
            }
        }
    }
}
