/*
 * Empty class that has only a public parameterless constructor.
 */
namespace Zalrivel.MultifactorAuthentication
{
    public class Resources
    {
        #region Constructors
        public Resources()
        {
        }
        #endregion
    }
}
