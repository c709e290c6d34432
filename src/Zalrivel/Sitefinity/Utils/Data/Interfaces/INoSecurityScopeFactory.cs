/*
 * Makes a disposable scope for a manager, which may be left null.
 */
using System;
using Telerik.Sitefinity.Data;

namespace Zalrivel.Sitefinity.Utils.Data.Interfaces
{
    public interface INoSecurityScopeFactory
    {
        IDisposable GetNoSecurityScope(IManager manager = null);
    }
}
