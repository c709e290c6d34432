/*
 * Base for mappers between entities and dynamic module items: Create checks the item, fills Id,
 * MasterId and Title from it, then hands off to the subclass's LoadFields for the remaining
 * fields, while LoadContent writes an entity back into an item.
 */
using System;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.Model;
using Zalrivel.Sitefinity.Utils.Data.Entities;

namespace Zalrivel.Sitefinity.Utils.Data
{
    /// <summary>
    /// Copies an entity to and from the item of a dynamic module that stores it.
    /// </summary>
    public abstract class EntityFactory<T> where T : Entity, new()
    {
        public T Create(DynamicContent content)
        {
            // A null item throws ArgumentNullException before any entity is made.
            content = content ?? throw new ArgumentNullException(nameof(content));

            var entity = new T
            {
                Id = content.Id,
                MasterId = content.Id,
                Title = content.GetValue<Lstring>("Title")
            };

            LoadFields(entity, content);
            return entity;
        }

        protected abstract void LoadFields(T entity, DynamicContent content);

        public abstract void LoadContent(DynamicContent content, T entity);
    }
}
