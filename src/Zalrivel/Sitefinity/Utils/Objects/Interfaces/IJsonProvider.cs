/*
 * Turns objects into JSON text and JSON text back into objects.
 */
namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IJsonProvider
    {
        string Encode(object value);
        T Decode<T>(string json);
    }
}
