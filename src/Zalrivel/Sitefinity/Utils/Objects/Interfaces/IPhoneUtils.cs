namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IPhoneUtils
    {
        /// <summary>
        /// Leaves only the digits of a phone number, and a leading '+' when keepPlus is set.
        /// </summary>
        string StripPhone(string phone, bool keepPlus);
    }
}
