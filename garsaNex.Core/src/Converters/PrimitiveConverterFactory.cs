using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace garsaNex.Core.Converters
{
    /// <summary>
    /// Finds the converters marked [FactoryConverter] in the assemblies of the application domain
    /// that reference this one (the ones loaded later too), and picks one for a value and a target type.
    /// </summary>
    public static class PrimitiveConverterFactory
    {
        private static readonly object SyncRoot = new object();
        private static readonly HashSet<Assembly> seenAssemblies = new HashSet<Assembly>();
        private static readonly List<Assembly> pendingAssemblies = new List<Assembly>();
        private static readonly List<IPrimitiveConverter> converters = new List<IPrimitiveConverter>();

        static PrimitiveConverterFactory()
        {
            // Subscribed first, so no assembly loaded meanwhile is missed; seenAssemblies drops the repeats.
            AppDomain.CurrentDomain.AssemblyLoad += (sender, e) => AddAssembly(e.LoadedAssembly);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                AddAssembly(assembly);
        }

        /// <summary>
        /// A converter from the type of value to targetType (or a type assignable to it), or null when
        /// value is null or no converter fits.
        /// </summary>
        public static IPrimitiveConverter GetConverter(object value, Type targetType)
        {
            if (value == null || targetType == null)
                return null;

            var sourceType = value.GetType();
            lock (SyncRoot)
            {
                ScanPendingAssemblies();
                return converters.FirstOrDefault(c => c.SourceType.IsAssignableFrom(sourceType) && targetType.IsAssignableFrom(c.TargetType));
            }
        }

        public static IPrimitiveConverter GetConverter<T>(object value)
        {
            return GetConverter(value, typeof(T));
        }

        private static void AddAssembly(Assembly assembly)
        {
            lock (SyncRoot)
            {
                if (seenAssemblies.Add(assembly))
                    pendingAssemblies.Add(assembly);
            }
        }

        /// <summary>
        /// Scanning can load further assemblies, which join the pending list while it is worked off.
        /// </summary>
        private static void ScanPendingAssemblies()
        {
            while (pendingAssemblies.Count > 0)
            {
                var assembly = pendingAssemblies[0];
                pendingAssemblies.RemoveAt(0);
                if (CanDeclareConverters(assembly))
                    converters.AddRange(LoadableTypes(assembly).Where(IsFactoryConverter).Select(t => (IPrimitiveConverter)Activator.CreateInstance(t)));
            }
        }

        private static bool CanDeclareConverters(Assembly assembly)
        {
            var core = typeof(PrimitiveConverterFactory).Assembly;
            return assembly == core
                || (!assembly.IsDynamic && assembly.GetReferencedAssemblies().Any(n => n.Name == core.GetName().Name));
        }

        /// <summary>
        /// The types of the assembly that load; an assembly whose types do not all load keeps the others.
        /// </summary>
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

        private static bool IsFactoryConverter(Type type)
        {
            try
            {
                return !type.IsAbstract
                    && type.IsDefined(typeof(FactoryConverterAttribute), false)
                    && typeof(IPrimitiveConverter).IsAssignableFrom(type)
                    && type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
            catch (FileNotFoundException)
            {
                // A type whose base or attributes live in an assembly that is not there.
                return false;
            }
        }
    }
}
