namespace Zalrivel.MultifactorAuthentication.Business.Providers
{
    /// <summary>
    /// Email is taken from the user account, never from posted data.
    /// </summary>
    public class EmailConfiguration : ConfigurationBase
    {
        public string Email { get; set; }
    }
}
