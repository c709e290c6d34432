namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    /// <summary>
    /// Base for posted settings. Providers that store data cast it to their own subclass in
    /// SaveConfiguration.
    /// </summary>
    public abstract class ConfigurationBase
    {
    }
}
