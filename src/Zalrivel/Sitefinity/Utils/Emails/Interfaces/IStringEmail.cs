namespace Zalrivel.Sitefinity.Utils.Emails.Interfaces
{
    /// <summary>
    /// Sends an email whose body is given as text.
    /// </summary>
    public interface IStringEmail
    {
        void SendStringEmail(StringEmailArgs args);
    }
}
