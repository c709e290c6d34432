// Part of the stand-in for the Sitefinity host, which can't be had here: its configuration, kept in
// memory for the life of the application.
using System;
using System.Collections.Generic;

namespace Telerik.Sitefinity.Configuration
{
    public class ConfigElement
    {
        private readonly ConfigElement _parent;

        public ConfigElement(ConfigElement parent)
        {
            _parent = parent;
        }

        internal object Key { get; set; }

        public virtual ConfigSection Section => _parent?.Section;

        public object GetKey() => Key;
    }

    public abstract class ConfigSection : ConfigElement
    {
        protected ConfigSection() : base(null)
        {
        }

        public override ConfigSection Section => this;
    }

    public class ConfigElementDictionary<TKey, TElement> : ConfigElement where TElement : ConfigElement
    {
        private readonly Dictionary<TKey, TElement> _elements = new Dictionary<TKey, TElement>();

        public ConfigElementDictionary(ConfigElement parent) : base(parent)
        {
        }

        public IEnumerable<TElement> Elements => _elements.Values;

        public void Add(TKey key, TElement element)
        {
            element.Key = key;
            _elements.Add(key, element);
        }
    }

    public class ConfigManager
    {
        private static readonly Dictionary<Type, ConfigSection> Sections = new Dictionary<Type, ConfigSection>();

        public static ConfigManager GetManager() => new ConfigManager();

        public T GetSection<T>() where T : ConfigSection, new()
        {
            lock (Sections)
            {
                if (!Sections.TryGetValue(typeof(T), out var section))
                {
                    Sections[typeof(T)] = section = new T();
                }

                return (T)section;
            }
        }

        /// <summary>
        /// Sections live in memory, so a saved section is already in force.
        /// </summary>
        public void SaveSection(ConfigSection section)
        {
        }
    }
}

namespace Telerik.Sitefinity.Services
{
    using Telerik.Sitefinity.Configuration;

    public enum StartupType
    {
        OnApplicationStart
    }

    public class SystemConfig : ConfigSection
    {
        public SystemConfig()
        {
            ApplicationModules = new ConfigElementDictionary<string, AppModuleSettings>(this);
        }

        public ConfigElementDictionary<string, AppModuleSettings> ApplicationModules { get; }
    }

    public class AppModuleSettings : ConfigElement
    {
        public AppModuleSettings(ConfigElement parent) : base(parent)
        {
        }

        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public StartupType StartupType { get; set; }
    }
}
