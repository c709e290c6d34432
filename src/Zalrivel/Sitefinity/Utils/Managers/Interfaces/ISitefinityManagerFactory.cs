/*
 * Gets a Sitefinity manager of type T, optionally for a named provider and transaction.
 */
using Telerik.Sitefinity.Data;

namespace Zalrivel.Sitefinity.Utils.Managers.Interfaces
{
    public interface ISitefinityManagerFactory
    {
        T GetManager<T>(string providerName = null, string transactionName = null) where T : IManager;
    }
}
