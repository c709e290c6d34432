/*
 * Base for repositories whose entities live as dynamic module items of the subclass's Type. The
 * constructor takes one DynamicModuleManager from the manager factory, and GetItems, Publish and
 * SaveChanges all work through that same manager. GetItems yields only live, visible items,
 * filtered through IDynamicModuleUtils.
 */
using System;
using System.Linq;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.DynamicModules.Model;
using Zalrivel.Sitefinity.Utils.Data.Entities;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Zalrivel.Sitefinity.Utils.Data.Repositories.Interfaces;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Data.Repositories
{
    public abstract class Repository<T> : IRepository<T> where T : Entity
    {
        private readonly IDynamicModuleUtils _dynamicModuleUtils;

        protected Repository(ISitefinityManagerFactory sitefinityManagerFactory, IDynamicModuleUtils dynamicModuleUtils)
        {
            // The factory is checked but not stored; only the manager it gives is kept.
            sitefinityManagerFactory = sitefinityManagerFactory ?? throw new ArgumentNullException(nameof(sitefinityManagerFactory));
            _dynamicModuleUtils = dynamicModuleUtils ?? throw new ArgumentNullException(nameof(dynamicModuleUtils));
            DynamicModuleManager = sitefinityManagerFactory.GetManager<DynamicModuleManager>();
        }

        /// <summary>
        /// The dynamic type whose items store the entities.
        /// </summary>
        public abstract Type Type { get; }

        public DynamicModuleManager DynamicModuleManager { get; }

        public void SaveChanges()
        {
            DynamicModuleManager.SaveChanges();
        }

        protected IQueryable<DynamicContent> GetItems()
        {
            return _dynamicModuleUtils.GetLiveItems(DynamicModuleManager, Type);
        }

        protected void Publish(DynamicContent content)
        {
            DynamicModuleManager.Publish(content);
        }
    }
}
