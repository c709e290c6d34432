/*
 * Makes the ITextSender that callers use to send texts.
 */
namespace Zalrivel.Sitefinity.Utils.SMS.Interfaces
{
    public interface ITextSenderFactory
    {
        ITextSender CreateTextSender();
    }
}
