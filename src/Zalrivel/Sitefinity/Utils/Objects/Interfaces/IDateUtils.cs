/*
 * Supplies the current moment as a UTC DateTime.
 */
using System;

namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IDateUtils
    {
        DateTime GetUtcNow();
    }
}
