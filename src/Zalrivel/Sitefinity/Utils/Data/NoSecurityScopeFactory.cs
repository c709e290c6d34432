using System;
using Telerik.Sitefinity.Data;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Data
{
    public class NoSecurityScopeFactory : INoSecurityScopeFactory
    {
        public IDisposable GetNoSecurityScope(IManager manager = null)
        {
            // Each call opens a new region, which the caller must dispose.
            return new NoSecurityScope(manager);
        }
    }
}
