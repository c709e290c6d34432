/*
 * Encodes and decodes through Newtonsoft.Json's JsonConvert with its default settings; invalid
 * JSON in Decode throws a JsonException.
 */
using Newtonsoft.Json;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Objects
{
    public class JsonProvider : IJsonProvider
    {
        public string Encode(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T Decode<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
