// Stand-in for Ninject, which no registry here serves: a small kernel that builds classes through
// their constructors, with the binding members that the module and the stand-in host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    /// <summary>
    /// What a binding's method is called with.
    /// </summary>
    public interface IContext
    {
    }

    public interface IKernel
    {
        BindingSyntax<T> Bind<T>();
        BindingSyntax<object> Bind(Type service);
        T Get<T>();
        object Get(Type service);
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message)
        {
        }
    }

    public class StandardKernel : IKernel, IContext
    {
        private readonly List<Binding> _bindings = new List<Binding>();

        public StandardKernel(params INinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.OnLoad(this);
            }
        }

        public BindingSyntax<T> Bind<T>() => new BindingSyntax<T>(Add(typeof(T)));

        public BindingSyntax<object> Bind(Type service) => new BindingSyntax<object>(Add(service));

        public T Get<T>() => (T)Get(typeof(T));

        /// <summary>
        /// Resolves the one binding of a type; an IList&lt;T&gt; gets every binding of T, and an unbound
        /// class is built as itself.
        /// </summary>
        public object Get(Type service)
        {
            var bindings = _bindings.Where(x => x.Service == service).ToList();
            if (bindings.Count > 1)
            {
                throw new ActivationException("More than one binding of " + service);
            }

            if (bindings.Count == 1)
            {
                return Activate(bindings[0]);
            }

            // Only IList<T> gathers every binding in this stub; real Ninject also does so for
            // IEnumerable<T>, arrays, List<T> and ICollection<T>.
            if (service.IsGenericType && service.GetGenericTypeDefinition() == typeof(IList<>))
            {
                var elementType = service.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (var binding in _bindings.Where(x => x.Service == elementType))
                {
                    list.Add(Activate(binding));
                }

                return list;
            }

            if (service.IsClass && !service.IsAbstract)
            {
                return Create(service);
            }

            throw new ActivationException("No binding of " + service);
        }

        private Binding Add(Type service)
        {
            var binding = new Binding { Service = service };
            _bindings.Add(binding);
            return binding;
        }

        private object Activate(Binding binding)
        {
            return binding.Method != null ? binding.Method(this) : Create(binding.Implementation);
        }

        private object Create(Type type)
        {
            // The constructor with the most parameters is taken even when some of them cannot be
            // resolved, unlike real Ninject, which scores constructors and prefers the one with
            // the most parameters it can resolve.
            var constructor = type.GetConstructors().OrderByDescending(x => x.GetParameters().Length).First();
            // A cycle of constructor dependencies recurses here until the stack overflows, whereas
            // real Ninject detects the cycle and throws ActivationException.
            return constructor.Invoke(constructor.GetParameters().Select(x => Get(x.ParameterType)).ToArray());
        }
    }
}

namespace Ninject.Syntax
{
    public class Binding
    {
        public Type Service { get; set; }
        public Type Implementation { get; set; }
        public Func<IContext, object> Method { get; set; }
        public string Name { get; set; }
    }

    public class BindingSyntax<T>
    {
        private readonly Binding _binding;

        public BindingSyntax(Binding binding)
        {
            _binding = binding;
        }

        public BindingSyntax<T> ToSelf() => To(_binding.Service);

        public BindingSyntax<T> To<TImplementation>() where TImplementation : T => To(typeof(TImplementation));

        public BindingSyntax<T> To(Type implementation)
        {
            _binding.Implementation = implementation;
            return this;
        }

        public BindingSyntax<T> ToMethod(Func<IContext, T> method)
        {
            _binding.Method = x => method(x);
            return this;
        }

        public BindingSyntax<T> Named(string name)
        {
            _binding.Name = name;
            return this;
        }

        /// <summary>
        /// Each request builds a new instance: the only scope this kernel has.
        /// </summary>
        public BindingSyntax<T> InTransientScope() => this;
    }
}

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        void OnLoad(IKernel kernel);
    }

    public abstract class NinjectModule : INinjectModule
    {
        public IKernel Kernel { get; private set; }

        public void OnLoad(IKernel kernel)
        {
            Kernel = kernel;
            Load();
        }

        public abstract void Load();

        protected BindingSyntax<T> Bind<T>() => Kernel.Bind<T>();
    }
}
