/*
 * Gives the program one process-wide place to look up shared services. A static IoC front forwards
 * to whatever resolver was last passed to Initialize, and a dictionary-backed resolver stores
 * instances keyed by type.
 */
using System;
using System.Collections.Generic;
using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// The application's single resolver. ApplicationShell initializes it before anything resolves.
    /// </summary>
    public static class IoC
    {
        private static IDependencyResolver s_resolver;

        public static void Initialize(IDependencyResolver resolver)
        {
            s_resolver = resolver;
        }

        public static T Resolve<T>()
        {
            // Resolving before Initialize throws. Calling Initialize again swaps the resolver for
            // all later lookups.
            if (s_resolver == null)
                throw new InvalidOperationException("IoC has not been initialized");
            return s_resolver.Resolve<T>();
        }
    }

    /// <summary>
    /// Keeps one registered instance per type. Registering a type again replaces its instance.
    /// </summary>
    public class SimpleDependencyResolver : IDependencyResolver
    {
        private Dictionary<Type, object> m_instances = new Dictionary<Type, object>();

        public SimpleDependencyResolver()
        {
        }

        public void Register<T>(T instance)
        {
            lock (m_instances)
            {
                // The key is the type argument, not the instance's runtime type, so
                // Register<IConfig>(config) serves Resolve<IConfig>() but not Resolve<Config>().
                m_instances[typeof(T)] = instance;
            }
        }

        public T Resolve<T>()
        {
            object instance;
            // The lock lets registration and lookup run from several threads, and the cast happens
            // after the lock is released. A null registered instance comes back as null for a
            // reference type.
            lock (m_instances)
            {
                if (!m_instances.TryGetValue(typeof(T), out instance))
                    throw new InvalidOperationException(string.Format("No {0} has been registered", typeof(T).Name));
            }
            return (T)instance;
        }
    }
}
