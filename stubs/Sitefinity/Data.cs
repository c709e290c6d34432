// Part of the stand-in for the Sitefinity host, which can't be had here: its managers and the items
// of its dynamic modules, kept in memory for the life of the application.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.Model;

namespace Telerik.Sitefinity.Data
{
    public interface IManager
    {
    }

    public static class ManagerBase
    {
        public static IManager GetManager(Type managerType, string providerName, string transactionName)
        {
            return (IManager)Activator.CreateInstance(managerType);
        }
    }

    /// <summary>
    /// Lifts the security checks of a manager while it lasts; this host makes none.
    /// </summary>
    public class ElevatedModeRegion : IDisposable
    {
        public ElevatedModeRegion(IManager manager)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Telerik.Sitefinity.Model
{
    /// <summary>
    /// A text field's value.
    /// </summary>
    public class Lstring
    {
        private readonly string _value;

        public Lstring(string value)
        {
            _value = value;
        }

        public static implicit operator string(Lstring value) => value?._value;
    }
}

namespace Telerik.Sitefinity.DynamicModules.Model
{
    public enum ContentLifecycleStatus
    {
        Master,
        Live
    }

    public class DynamicContent
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Guid Id { get; set; }
        public string UrlName { get; set; }
        public bool Visible { get; set; }
        public ContentLifecycleStatus Status { get; set; }

        public T GetValue<T>(string fieldName)
        {
            return _values.TryGetValue(fieldName, out var value) && value is T typedValue ? typedValue : default(T);
        }

        /// <summary>
        /// Text is kept as an Lstring, as text fields hold it.
        /// </summary>
        public void SetValue(string fieldName, object value)
        {
            _values[fieldName] = value is string text ? new Lstring(text) : value;
        }
    }
}

namespace Telerik.Sitefinity.DynamicModules
{
    public class DynamicModuleManager : IManager
    {
        private static readonly List<DynamicContent> Items = new List<DynamicContent>();
        private readonly List<DynamicContent> _created = new List<DynamicContent>();

        public DynamicContent CreateDataItem(Type itemType)
        {
            var item = (DynamicContent)Activator.CreateInstance(itemType);
            item.Id = Guid.NewGuid();
            _created.Add(item);
            return item;
        }

        public DynamicContent GetDataItem(Type itemType, Guid id)
        {
            return GetDataItems(itemType).First(x => x.Id == id);
        }

        public IQueryable<DynamicContent> GetDataItems(Type itemType)
        {
            lock (Items)
            {
                return Items.Where(itemType.IsInstanceOfType).ToList().AsQueryable();
            }
        }

        public void Publish(DynamicContent item)
        {
            item.Status = ContentLifecycleStatus.Live;
        }

        /// <summary>
        /// Stores the items created by this manager.
        /// </summary>
        public void SaveChanges()
        {
            lock (Items)
            {
                Items.AddRange(_created);
            }

            _created.Clear();
        }
    }
}

namespace Telerik.Sitefinity.Utilities.TypeConverters
{
    public static class TypeResolutionService
    {
        private const string DynamicTypesNamespace = "Telerik.Sitefinity.DynamicTypes.Model.";
        private static readonly Dictionary<string, Type> DynamicTypes = new Dictionary<string, Type>();
        private static readonly ModuleBuilder DynamicTypesModule = AppDomain.CurrentDomain
            .DefineDynamicAssembly(new AssemblyName("Telerik.Sitefinity.DynamicTypes"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("Telerik.Sitefinity.DynamicTypes");

        /// <summary>
        /// Finds a type by name in the loaded assemblies; the types of dynamic modules are made as
        /// kinds of DynamicContent the first time they are asked for.
        /// </summary>
        public static Type ResolveType(string typeName)
        {
            var type = Type.GetType(typeName) ?? AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => !x.IsDynamic).Select(x => x.GetType(typeName)).FirstOrDefault(x => x != null);
            if (type != null || !typeName.StartsWith(DynamicTypesNamespace))
            {
                return type;
            }

            lock (DynamicTypes)
            {
                if (!DynamicTypes.TryGetValue(typeName, out type))
                {
                    DynamicTypes[typeName] = type = DynamicTypesModule
                        .DefineType(typeName, TypeAttributes.Public, typeof(DynamicContent)).CreateType();
                }

                return type;
            }
        }
    }
}
