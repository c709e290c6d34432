/*
 * Saves UserData as a published Sitefinity dynamic content item of the UserDataType. Save first
 * encrypts the entity. It then updates the item found by UserId, or creates a new one, copies the
 * fields across through the factory, makes it visible and publishes it. For a new item it copies
 * the content id into both Id and MasterId. Finally it decrypts the entity, so the caller's object
 * holds plain values again.
 */
using System;
using Zalrivel.MultifactorAuthentication.Data.Entities;
using Zalrivel.MultifactorAuthentication.Data.Encryption.Interfaces;
using Zalrivel.MultifactorAuthentication.Data.Factories.Interfaces;
using Zalrivel.MultifactorAuthentication.Data.Repositories.Interfaces;
using Zalrivel.Sitefinity.MultifactorAuthentication.Data.Interfaces;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Zalrivel.Sitefinity.Utils.Data.Repositories;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Telerik.Sitefinity.DynamicModules.Model;

namespace Zalrivel.MultifactorAuthentication.Data.Repositories
{
    public partial class UserDataRepository : Repository<UserData>, IUserDataRepository
    {
        private readonly IContentTypes _contentTypes;
        private readonly IUserDataFactory _userDataFactory;
        private readonly IUserDataEncryptor _userDataEncryptor;

        public UserDataRepository(IContentTypes contentTypes, IUserDataFactory userDataFactory,
            IUserDataEncryptor userDataEncryptor, ISitefinityManagerFactory sitefinityManagerFactory,
            IDynamicModuleUtils dynamicModuleUtils) :
            base(sitefinityManagerFactory, dynamicModuleUtils)
        {
            _contentTypes = contentTypes;
            _userDataFactory = userDataFactory;
            _userDataEncryptor = userDataEncryptor;
        }

        public override Type Type => _contentTypes.UserDataType;

        public void Save(UserData userData)
        {
            userData = userData ?? throw new ArgumentNullException(nameof(userData));
            _userDataEncryptor.Encrypt(userData);
            
            // The lookup is by UserId, not by the entity's Id, so a UserData built without an Id
            // still updates that user's existing item.
            var currentUserData = FindByUserId(userData.UserId);
            DynamicContent content = null;
            if (currentUserData != null)
            {
                // The item is fetched by the stored entity's master id and then overwritten with
                // the new field values.
                content = DynamicModuleManager.GetDataItem(Type, currentUserData.MasterId);
            }
            else
            {
                content = DynamicModuleManager.CreateDataItem(Type);
            }

            _userDataFactory.LoadContent(content, userData);
            content.Visible = true;
            Publish(content);
            
            if (currentUserData == null)
            {
                userData.Id = content.Id;
                userData.MasterId = content.Id;
            }

            // Without this, the caller's object would keep encrypted values after saving.
            _userDataEncryptor.Decrypt(userData);
        }
    }
}
