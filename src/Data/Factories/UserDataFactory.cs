/*
 * Maps UserData to and from a Sitefinity dynamic content item, field by field by name. LoadFields
 * reads each field, casting localizable Lstring values to plain strings. LoadContent writes the
 * fields back along with Title, and sets the URL name from the user id. The names used must match
 * the fields of the dynamic module type, and both methods refuse null arguments.
 */
using System;
using Zalrivel.MultifactorAuthentication.Data.Entities;
using Zalrivel.MultifactorAuthentication.Data.Factories.Interfaces;
using Zalrivel.Sitefinity.Utils.Data;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.Model;

namespace Zalrivel.MultifactorAuthentication.Data.Factories
{
    public class UserDataFactory : EntityFactory<UserData>, IUserDataFactory
    {
        protected override void LoadFields(UserData entity, DynamicContent content)
        {
            entity = entity ?? throw new ArgumentNullException(nameof(entity));
            content = content ?? throw new ArgumentNullException(nameof(content));
            entity.UserId = content.GetValue<Guid>("UserId");
            // The Lstring-to-string cast gives the raw stored text, which for these fields is
            // still encrypted until the encryptor runs.
            entity.Phone = (string)content.GetValue<Lstring>("Phone");
            entity.CarrierDomain = (string)content.GetValue<Lstring>("CarrierDomain");
            entity.VerificationToken = (string)content.GetValue<Lstring>("VerificationToken");
            entity.AppSecretToken = (string)content.GetValue<Lstring>("AppSecretToken");
            entity.VerificationTokenExpiration = content.GetValue<DateTime?>("VerificationTokenExpiration");
            entity.CodeValidated = content.GetValue<bool>("CodeValidated");
        }

        public override void LoadContent(DynamicContent content, UserData entity)
        {
            entity = entity ?? throw new ArgumentNullException(nameof(entity));
            content = content ?? throw new ArgumentNullException(nameof(content));
            // Title is written here but not read back by LoadFields.
            content.SetValue("Title", entity.Title);
            content.SetValue("UserId", entity.UserId);
            content.SetValue("Phone", entity.Phone);
            content.SetValue("CarrierDomain", entity.CarrierDomain);
            content.SetValue("VerificationToken", entity.VerificationToken);
            content.SetValue("AppSecretToken", entity.AppSecretToken);
            content.SetValue("VerificationTokenExpiration", entity.VerificationTokenExpiration);
            content.SetValue("CodeValidated", entity.CodeValidated);
            // The URL name is the user id in the Guid's default hyphenated form.
            content.UrlName = entity.UserId.ToString();
        }
    }
}
