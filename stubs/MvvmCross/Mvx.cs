// Stand-in for MvvmCross 5's IoC container (Mvx): only the members this app calls, plus Reset for the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        static readonly object Sync = new object();
        static readonly Dictionary<Type, Func<object>> Resolvers = new Dictionary<Type, Func<object>>();

        // A new instance, built by constructor injection, on every resolve.
        public static void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => Register(typeof(TInterface), () => IocConstruct(typeof(TType)));

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
            => Register(typeof(TInterface), () => instance);

        // The factory runs once, on the first resolve.
        public static void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Register(typeof(TInterface), Once(() => constructor()));

        public static void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton((TInterface)IocConstruct(typeof(TType)));

        public static T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        // For the host: forgets every registration (services, plugins, app start, navigation, presenter).
        public static void Reset()
        {
            lock (Sync) Resolvers.Clear();
        }

        internal static void Register(Type type, Func<object> resolver)
        {
            lock (Sync) Resolvers[type] = resolver;
        }

        internal static bool CanResolve(Type type)
        {
            lock (Sync) return Resolvers.ContainsKey(type);
        }

        internal static object Resolve(Type type)
        {
            Func<object> resolver;
            lock (Sync)
                if (!Resolvers.TryGetValue(type, out resolver))
                    throw new InvalidOperationException("Mvx: nothing is registered for " + type.FullName);
            return resolver();
        }

        internal static Func<object> Once(Func<object> create)
        {
            object value = null;
            var made = false;
            var gate = new object();
            return () =>
            {
                lock (gate)
                {
                    if (!made) { value = create(); made = true; }
                    return value;
                }
            };
        }

        // Constructor injection: the public constructor with the most parameters that can all be resolved.
        internal static object IocConstruct(Type type)
        {
            var ctor = type.GetConstructors()
                .Where(c => c.GetParameters().All(p => CanResolve(p.ParameterType)))
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault()
                ?? throw new InvalidOperationException("Mvx: no public constructor of " + type.FullName + " has only registered parameter types");
            var args = ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            try
            {
                return ctor.Invoke(args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}

namespace MvvmCross.Platform.IoC
{
    // CreatableTypes().EndingWith(..).AsInterfaces().RegisterAsLazySingleton()
    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        // Each type paired with the interfaces it implements.
        public static IEnumerable<KeyValuePair<Type, Type[]>> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new KeyValuePair<Type, Type[]>(t, t.GetInterfaces()));

        // One instance per type, built on the first resolve of any of its interfaces.
        public static void RegisterAsLazySingleton(this IEnumerable<KeyValuePair<Type, Type[]>> pairs)
        {
            foreach (var pair in pairs)
            {
                var type = pair.Key;
                var create = Mvx.Once(() => Mvx.IocConstruct(type));
                foreach (var service in pair.Value)
                    Mvx.Register(service, create);
            }
        }
    }
}
