using System;
using System.Linq;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.DynamicModules.Model;

namespace Zalrivel.Sitefinity.Utils.Data.Interfaces
{
    public interface IDynamicModuleUtils
    {
        /// <summary>
        /// The published, visible items of a dynamic type.
        /// </summary>
        IQueryable<DynamicContent> GetLiveItems(DynamicModuleManager manager, Type type);
    }
}
