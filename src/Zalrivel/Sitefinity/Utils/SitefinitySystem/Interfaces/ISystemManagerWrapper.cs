namespace Zalrivel.Sitefinity.Utils.SitefinitySystem.Interfaces
{
    public interface ISystemManagerWrapper
    {
        /// <summary>
        /// Whether the page is being edited rather than shown.
        /// </summary>
        bool IsDesignMode { get; }
    }
}
