namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    /// <summary>
    /// Always returned empty, since the email provider has no configuration screen.
    /// </summary>
    public class EmailConfigurationFormModel : ConfigurationFormModel
    {
        public string Email { get; set; }
    }
}
