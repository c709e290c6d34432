namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IRandomStringGenerator
    {
        /// <summary>
        /// Makes a string of the given length from the given characters, each drawn at random.
        /// </summary>
        string GetRandomString(int length, string characters);
    }
}
