/*
 * Returns DateTime.UtcNow; callers that take IDateUtils can be given another clock instead.
 */
using System;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Objects
{
    public class DateUtils : IDateUtils
    {
        public DateTime GetUtcNow()
        {
            return DateTime.UtcNow;
        }
    }
}
