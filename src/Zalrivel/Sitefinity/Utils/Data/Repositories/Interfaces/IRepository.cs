using Telerik.Sitefinity.DynamicModules;
using Zalrivel.Sitefinity.Utils.Data.Entities;

namespace Zalrivel.Sitefinity.Utils.Data.Repositories.Interfaces
{
    /// <summary>
    /// Stores entities as items of a dynamic module.
    /// </summary>
    public interface IRepository<T> where T : Entity
    {
        DynamicModuleManager DynamicModuleManager { get; }

        void SaveChanges();
    }
}
