/*
 * Asks ManagerBase.GetManager for a manager of type T, passing the provider and transaction names
 * on as given, null included, and casts the result to T.
 */
using Telerik.Sitefinity.Data;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Managers
{
    public class SitefinityManagerFactory : ISitefinityManagerFactory
    {
        public T GetManager<T>(string providerName = null, string transactionName = null) where T : IManager
        {
            return (T)ManagerBase.GetManager(typeof(T), providerName, transactionName);
        }
    }
}
