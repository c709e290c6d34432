/*
 * Trims, then keeps the digits, plus a '+' at index 0 when keepPlus is set; null gives "".
 * Example: " +1 (55) 01" gives "+15501".
 */
using System.Linq;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Objects
{
    public class PhoneUtils : IPhoneUtils
    {
        public string StripPhone(string phone, bool keepPlus)
        {
            phone = (phone ?? "").Trim();

            return new string(phone.Where((x, i) => char.IsDigit(x) || keepPlus && i == 0 && x == '+').ToArray());
        }
    }
}
