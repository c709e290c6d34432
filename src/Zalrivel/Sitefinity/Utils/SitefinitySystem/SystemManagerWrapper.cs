/*
 * Reads SystemManager.IsDesignMode anew on every access; nothing is cached.
 */
using Telerik.Sitefinity.Services;
using Zalrivel.Sitefinity.Utils.SitefinitySystem.Interfaces;

namespace Zalrivel.Sitefinity.Utils.SitefinitySystem
{
    public class SystemManagerWrapper : ISystemManagerWrapper
    {
        public bool IsDesignMode => SystemManager.IsDesignMode;
    }
}
