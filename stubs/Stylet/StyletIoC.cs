// Stand-in for the Stylet MVVM framework (not served here): its IoC container (StyletIoC). Bindings are
// collected by the builder; the container is read-only once built, so Get is safe from any thread. No WPF.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using StyletIoC.Internal;

namespace StyletIoC
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
        public InjectAttribute()
        {
        }

        public InjectAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; set; }
    }

    public class StyletIoCRegistrationException : Exception
    {
        public StyletIoCRegistrationException(string message)
            : base(message)
        {
        }
    }

    public interface IContainer
    {
        T Get<T>(string key = null);

        IEnumerable<T> GetAll<T>(string key = null);
    }

    // Returned by Bind: more services for the same registration, then what serves them.
    public interface IServiceBinder
    {
        IServiceBinder And<TService>();

        IBindingScope To<TImplementation>();

        IBindingScope To(Type implementationType);

        IBindingScope ToSelf();

        IBindingScope ToAllImplementations();
    }

    // Returned by To/ToSelf/ToAllImplementations.
    public interface IBindingScope
    {
        IBindingScope InSingletonScope();

        IBindingScope AsWeakBinding();
    }

    public interface IStyletIoCBuilder
    {
        List<Assembly> Assemblies { get; set; }

        void AddModule(StyletIoCModule module);

        IServiceBinder Bind(Type serviceType);

        IServiceBinder Bind<TService>();
    }

    public abstract class StyletIoCModule
    {
        private StyletIoCBuilder builder;

        protected abstract void Load();

        protected IServiceBinder Bind<TService>()
        {
            return builder.Bind(typeof(TService));
        }

        internal void AddBindings(StyletIoCBuilder target)
        {
            builder = target;
            try
            {
                Load();
            }
            finally
            {
                builder = null;
            }
        }
    }

    internal class Registration
    {
        private readonly object sync = new object();
        private object instance;
        private bool created;

        public Registration(IEnumerable<Type> services, Type implementation, string key)
        {
            Services = services.ToList();
            Implementation = implementation;
            Key = key;
        }

        public List<Type> Services { get; }

        public Type Implementation { get; }

        public string Key { get; }

        public bool Singleton { get; set; }

        public bool Weak { get; set; }

        public object Resolve(StyletIoCContainer container)
        {
            if (!Singleton)
            {
                return container.Build(Implementation);
            }
            lock (sync)
            {
                if (!created)
                {
                    instance = container.Build(Implementation);
                    created = true;
                }
                return instance;
            }
        }
    }

    internal class StyletIoCBuilder : IStyletIoCBuilder
    {
        private readonly List<StyletIoCModule> modules = new List<StyletIoCModule>();
        private readonly List<Registration> registrations = new List<Registration>();

        public List<Assembly> Assemblies { get; set; } = new List<Assembly>();

        public void AddModule(StyletIoCModule module)
        {
            modules.Add(module);
        }

        public IServiceBinder Bind(Type serviceType)
        {
            return new Binder(this, serviceType);
        }

        public IServiceBinder Bind<TService>()
        {
            return Bind(typeof(TService));
        }

        // Module bindings are made last, so they win over the builder's own for the same service and key.
        public IContainer BuildContainer()
        {
            foreach (StyletIoCModule module in modules)
            {
                module.AddBindings(this);
            }
            return new StyletIoCContainer(registrations);
        }

        private class Binder : IServiceBinder, IBindingScope
        {
            private readonly StyletIoCBuilder builder;
            private readonly List<Type> services = new List<Type>();
            private readonly List<Registration> made = new List<Registration>();

            public Binder(StyletIoCBuilder builder, Type serviceType)
            {
                this.builder = builder;
                services.Add(serviceType);
            }

            public IServiceBinder And<TService>()
            {
                services.Add(typeof(TService));
                return this;
            }

            public IBindingScope To<TImplementation>()
            {
                return To(typeof(TImplementation));
            }

            public IBindingScope To(Type implementationType)
            {
                foreach (Type service in services)
                {
                    if (!implementationType.Implements(service))
                    {
                        throw new StyletIoCRegistrationException($"{implementationType.FullName} does not implement {service.FullName}");
                    }
                }
                Add(new Registration(services, implementationType, null));
                return this;
            }

            public IBindingScope ToSelf()
            {
                return To(services[0]);
            }

            // Each class of the builder's assemblies that serves the services becomes its own registration,
            // keyed by its [Inject("key")]; an open generic service is registered as the constructed form.
            public IBindingScope ToAllImplementations()
            {
                foreach (Type type in builder.Assemblies.SelectMany(LoadableTypes).Distinct())
                {
                    if (!type.IsClass || type.IsAbstract || type.IsGenericTypeDefinition)
                    {
                        continue;
                    }
                    List<Type> served = services.SelectMany(s => ServedForms(type, s)).Distinct().ToList();
                    if (served.Count > 0)
                    {
                        Add(new Registration(served, type, type.GetCustomAttribute<InjectAttribute>(false)?.Key));
                    }
                }
                return this;
            }

            public IBindingScope InSingletonScope()
            {
                made.ForEach(r => r.Singleton = true);
                return this;
            }

            public IBindingScope AsWeakBinding()
            {
                made.ForEach(r => r.Weak = true);
                return this;
            }

            private void Add(Registration registration)
            {
                made.Add(registration);
                builder.registrations.Add(registration);
            }

            private static IEnumerable<Type> ServedForms(Type type, Type service)
            {
                if (!service.IsGenericTypeDefinition)
                {
                    return service.IsAssignableFrom(type) ? new[] { service } : new Type[0];
                }
                return type.GetInterfaces().Concat(Internal.TypeExtensions.BaseTypes(type))
                    .Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == service);
            }

            private static IEnumerable<Type> LoadableTypes(Assembly assembly)
            {
                try
                {
                    return assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    return e.Types.Where(t => t != null);
                }
            }
        }
    }

    internal class StyletIoCContainer : IContainer
    {
        private readonly Dictionary<(Type, string), List<Registration>> byService = new Dictionary<(Type, string), List<Registration>>();

        public StyletIoCContainer(IEnumerable<Registration> registrations)
        {
            foreach (Registration registration in registrations)
            {
                foreach (Type service in registration.Services)
                {
                    if (!byService.TryGetValue((service, registration.Key), out List<Registration> list))
                    {
                        byService[(service, registration.Key)] = list = new List<Registration>();
                    }
                    list.Add(registration);
                }
            }
        }

        public T Get<T>(string key = null)
        {
            return (T)Get(typeof(T), key);
        }

        public IEnumerable<T> GetAll<T>(string key = null)
        {
            return Serving(typeof(T), key).Select(r => (T)r.Resolve(this)).ToList();
        }

        // The last registration made wins; an unregistered concrete class is built on each request.
        public object Get(Type service, string key)
        {
            // Last registration wins here; StyletIoC's Get throws when several registrations serve
            // the type.
            Registration registration = Serving(service, key).LastOrDefault();
            if (registration != null)
            {
                return registration.Resolve(this);
            }
            if (key == null && service.IsClass && !service.IsAbstract && !service.IsGenericTypeDefinition)
            {
                return Build(service);
            }
            throw new StyletIoCRegistrationException($"No registration for type {service.FullName} and key '{key}'");
        }

        // Non-weak registrations in order of making; the weak ones only when there is no other.
        private List<Registration> Serving(Type service, string key)
        {
            if (!byService.TryGetValue((service, key), out List<Registration> list))
            {
                return new List<Registration>();
            }
            List<Registration> strong = list.Where(r => !r.Weak).ToList();
            return strong.Count > 0 ? strong : list;
        }

        // Public constructor with the most parameters, then [Inject] properties.
        public object Build(Type type)
        {
            // Takes the longest public constructor even if an argument cannot be resolved;
            // StyletIoC prefers an [Inject] constructor, else the longest it can fill.
            ConstructorInfo ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null)
            {
                throw new StyletIoCRegistrationException($"{type.FullName} has no public constructor");
            }
            object[] args = ctor.GetParameters().Select(p => Argument(p.ParameterType, null)).ToArray();
            object instance = Invoke(() => ctor.Invoke(args));
            // Attributes read without inheritance: that path would resolve every property's type (WPF ones too).
            foreach (PropertyInfo property in type.GetProperties())
            {
                // Only properties here; StyletIoC also fills [Inject] fields.
                InjectAttribute inject = (InjectAttribute)property.GetCustomAttributes(typeof(InjectAttribute), false).FirstOrDefault();
                if (inject != null && property.CanWrite)
                {
                    object value = Argument(property.PropertyType, inject.Key);
                    Invoke(() => { property.SetValue(instance, value); return null; });
                }
            }
            return instance;
        }

        private object Argument(Type type, string key)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                Type item = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                foreach (Registration registration in Serving(item, key))
                {
                    list.Add(registration.Resolve(this));
                }
                return list;
            }
            return Get(type, key);
        }

        private static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}

namespace StyletIoC.Internal
{
    public static class TypeExtensions
    {
        // Assignable, or some base class or interface is a constructed form of the open generic serviceType.
        public static bool Implements(this Type implementationType, Type serviceType)
        {
            if (serviceType.IsAssignableFrom(implementationType))
            {
                return true;
            }
            return serviceType.IsGenericTypeDefinition && implementationType.GetInterfaces().Concat(BaseTypes(implementationType))
                .Any(t => t.IsGenericType && t.GetGenericTypeDefinition() == serviceType);
        }

        internal static IEnumerable<Type> BaseTypes(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                yield return t;
            }
        }
    }
}
