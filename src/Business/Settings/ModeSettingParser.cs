/*
 * Turns a comma-separated string of mode numbers into MultifactorModes values and keeps the first
 * result in a static cache.
 */
using System.Collections.Generic;
using System;

namespace Zalrivel.MultifactorAuthentication.Business.Settings
{
    public class ModeSettingParser : Interfaces.IModeSettingParser
    {
        private static object _lock = new object();
        /// <summary>
        /// volatile makes a list published inside the lock visible to the unlocked check; once the
        /// list is set, every call returns it, whatever idString is passed.
        /// </summary>
        private static volatile IList<MultifactorModes> _cachedList = null;

        public IList<MultifactorModes> GetListFromIdString(string idString)
        {
            if (_cachedList != null)
            {
                return _cachedList;
            }

            lock (_lock)
            {
                if (_cachedList != null)
                {
                    return _cachedList;
                }

                idString = (idString ?? "").Trim();

                var list = new List<MultifactorModes>();
                // Empty entries are dropped, and non-integers and undefined enum values are
                // skipped; " 1,,abc,1 " yields [1, 1] if 1 is defined, so order and duplicates are
                // kept.
                foreach (var value in idString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (int.TryParse(value.Trim(), out var modeInt) && Enum.IsDefined(typeof(MultifactorModes), modeInt))
                    {
                        list.Add((MultifactorModes)modeInt);
                    }
                }

                _cachedList = list;
            }
            

            return _cachedList;
        }
    }
}
