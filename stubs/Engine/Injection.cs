// Stand-in for the editing engine's dependency injection (WordRake.Core.Injection): a kernel that
// builds bound types and hands their constructors what it holds, and the binding sets that the
// managers apply. Only the Word core bindings bind anything here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WordRake.Core.Injection
{
    public class DependencyKernel
    {
        private readonly Dictionary<Type, Type> _bindings = new Dictionary<Type, Type>();

        public Binding<T> Bind<T>()
        {
            return new Binding<T>(_bindings);
        }

        /// <summary>
        /// Builds a new instance of the type bound to T, each constructor argument got in turn.
        /// </summary>
        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        private object Get(Type type)
        {
            Type implementation;
            if (!_bindings.TryGetValue(type, out implementation))
            {
                throw new InvalidOperationException(type + " is not bound.");
            }
            ConstructorInfo constructor = implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
        }
    }

    public class Binding<T>
    {
        private readonly Dictionary<Type, Type> _bindings;

        internal Binding(Dictionary<Type, Type> bindings)
        {
            _bindings = bindings;
        }

        public void To<TImplementation>() where TImplementation : T
        {
            _bindings[typeof(T)] = typeof(TImplementation);
        }
    }

    public interface IBuilder<TWrapper, TContext>
    {
        TWrapper BuildFromContext(TContext context);
    }

    /// <summary>
    /// A set of bindings for one host or version; the stand-in's sets bind nothing unless they
    /// override Apply.
    /// </summary>
    public abstract class BindingSet
    {
        public virtual void Apply(DependencyKernel kernel)
        {
        }
    }

    public class CoreBindings : BindingSet { }
    public class WindowsBindings : BindingSet { }
    public class OutlookBindings : BindingSet { }
    public class Outlook2010Bindings : BindingSet { }
    public class Outlook2013Bindings : BindingSet { }
    public class Outlook2016Bindings : BindingSet { }
    public class OutlookWindowsBindings : BindingSet { }
}
