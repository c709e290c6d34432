namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    /// <summary>
    /// Base returned by GetConfigurationFormModel. Each provider fills in its own subclass.
    /// </summary>
    public class ConfigurationFormModel
    {
    }
}
