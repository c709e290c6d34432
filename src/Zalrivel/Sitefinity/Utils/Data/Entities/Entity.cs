using System;

namespace Zalrivel.Sitefinity.Utils.Data.Entities
{
    /// <summary>
    /// An item of a dynamic module, as the code sees it.
    /// </summary>
    public class Entity
    {
        public Guid Id { get; set; }
        public Guid MasterId { get; set; }
        public string Title { get; set; }
    }
}
