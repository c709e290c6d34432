namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    /// <summary>
    /// Reads typed values from the site's appSettings.
    /// </summary>
    public interface IAppSettingsStorage
    {
        T Get<T>(string key, T defaultValue);
    }
}
