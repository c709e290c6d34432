/*
 * Narrows a manager's items of one dynamic type to the live, visible ones, returned as a query
 * that callers can still filter before it runs.
 */
using System;
using System.Linq;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.DynamicModules.Model;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Data
{
    public class DynamicModuleUtils : IDynamicModuleUtils
    {
        public IQueryable<DynamicContent> GetLiveItems(DynamicModuleManager manager, Type type)
        {
            return manager.GetDataItems(type).Where(x => x.Status == ContentLifecycleStatus.Live && x.Visible);
        }
    }
}
