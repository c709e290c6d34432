/*
 * Reads a list setting whose entries share a key prefix, as typed elements, with a default element
 * value and an option to leave defaults out.
 */
using System.Collections.Generic;

namespace Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces
{
    public interface IAppSettingListReader
    {
        IList<TElementType> GetListSetting<TElementType>(string settingPrefix, TElementType defaultElementValue = default(TElementType), bool excludeDefaults = false);
    }
}
