using System;

namespace garsaNex.XamlCore.Interactivity
{
    internal static class ReflexionUtilInt
    {
        /// <summary>
        /// Through the parameterless constructor, a non-public one included.
        /// </summary>
        public static object CreateInstance(Type type)
        {
            return Activator.CreateInstance(type, true);
        }
    }
}
