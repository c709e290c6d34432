namespace Zalrivel.Sitefinity.Utils.SMS.Interfaces
{
    /// <summary>
    /// Sends a text message to a phone.
    /// </summary>
    public interface ITextSender
    {
        /// <summary>
        /// Whether a phone needs its carrier's domain to be reached.
        /// </summary>
        bool RequiresDomain { get; }
        void SendText(string phone, string carrierDomain, string text);
    }
}
