// Stand-in for Ninject.Extensions.Conventions, which no registry here serves: binds the classes of
// an assembly to their interfaces, with the chain of calls that the module makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Syntax;

namespace Ninject.Extensions.Conventions
{
    public static class ExtensionsForIKernel
    {
        public static void Bind(this IKernel kernel, Action<FromSyntax> configure)
        {
            configure(new FromSyntax(kernel));
        }
    }

    public class FromSyntax
    {
        private readonly IKernel _kernel;
        private IEnumerable<Type> _types = Enumerable.Empty<Type>();
        private readonly List<BindingSyntax<object>> _bindings = new List<BindingSyntax<object>>();

        public FromSyntax(IKernel kernel)
        {
            _kernel = kernel;
        }

        public FromSyntax From(Assembly assembly)
        {
            _types = assembly.GetExportedTypes();
            return this;
        }

        public FromSyntax SelectAllClasses()
        {
            _types = _types.Where(x => x.IsClass && !x.IsAbstract && !x.IsGenericTypeDefinition);
            return this;
        }

        public FromSyntax Excluding(IEnumerable<Type> types)
        {
            _types = _types.Except(types);
            return this;
        }

        public FromSyntax BindAllInterfaces()
        {
            foreach (var type in _types)
            {
                _bindings.AddRange(type.GetInterfaces().Select(x => _kernel.Bind(x).To(type)));
            }

            return this;
        }

        public FromSyntax Configure(Action<BindingSyntax<object>> configure)
        {
            _bindings.ForEach(configure);
            return this;
        }
    }
}
