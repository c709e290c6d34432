using Telerik.Sitefinity.DynamicModules.Model;
using Zalrivel.MultifactorAuthentication.Data.Entities;

namespace Zalrivel.MultifactorAuthentication.Data.Factories.Interfaces
{
    /// <summary>
    /// Copies user data to and from the item that stores it.
    /// </summary>
    public interface IUserDataFactory
    {
        UserData Create(DynamicContent content);
        void LoadContent(DynamicContent content, UserData entity);
    }
}
