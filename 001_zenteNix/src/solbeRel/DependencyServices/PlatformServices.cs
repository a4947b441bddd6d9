using System;
using System.Collections.Generic;
using System.Reflection;

namespace solbeRel.DependencyServices
{
    /// <summary>
    /// Hands out the platform services. Init registers implementation types under the interfaces
    /// they implement, each created once on first use; Register adds a ready-made instance.
    /// </summary>
    public static class PlatformServices
    {
        #region Fields

        private static readonly object _Lock = new object();
        private static readonly Dictionary<Type, Type> _Implementations = new Dictionary<Type, Type>();
        private static readonly Dictionary<Type, object> _Instances = new Dictionary<Type, object>();
        private static readonly Dictionary<Type, object> _Registered = new Dictionary<Type, object>();

        #endregion

        #region Methods

        /// <summary>
        /// Safe to call again: a type already created keeps its instance.
        /// </summary>
        public static void Init(params Type[] implementations)
        {
            lock (_Lock)
            {
                foreach (Type implementation in implementations)
                {
                    foreach (Type service in implementation.GetTypeInfo().ImplementedInterfaces)
                    {
                        _Implementations[service] = implementation;
                    }
                }
            }
        }

        /// <summary>
        /// An instance registered for T is preferred over a type given to Init.
        /// </summary>
        public static void Register<T>(T instance) where T : class
        {
            lock (_Lock)
            {
                _Registered[typeof(T)] = instance;
            }
        }

        /// <summary>
        /// Returns null when nothing is registered for T.
        /// </summary>
        public static T Get<T>() where T : class
        {
            lock (_Lock)
            {
                if (_Registered.TryGetValue(typeof(T), out object service))
                {
                    return (T)service;
                }

                if (!_Implementations.TryGetValue(typeof(T), out Type implementation))
                {
                    return null;
                }

                if (!_Instances.TryGetValue(implementation, out service))
                {
                    service = Activator.CreateInstance(implementation);
                    _Instances[implementation] = service;
                }

                return (T)service;
            }
        }

        #endregion
    }
}
