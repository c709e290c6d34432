using System;
using Telerik.Sitefinity.Data;

namespace Zalrivel.Sitefinity.Utils.Data
{
    /// <summary>
    /// Lifts the security checks of a manager until disposed.
    /// </summary>
    public class NoSecurityScope : IDisposable
    {
        private readonly ElevatedModeRegion _region;

        public NoSecurityScope(IManager manager)
        {
            _region = new ElevatedModeRegion(manager);
        }

        public void Dispose()
        {
            _region.Dispose();
        }
    }
}
