/*
 * Helpers for trace configuration: one detects a listener collection left at its default, and the
 * other creates a configured type by name through reflection. CreateClassInstance throws
 * ConfigurationErrorsException when the name is empty, unknown or not of the required base type,
 * or when the needed constructor is missing.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Soap;
using System.Configuration;
using System.Reflection;

namespace Solrilor.Utils.Tracer
{
    public class TraceListenerUtils
    {
        public static bool IsDefault(TraceListenerCollection listeners)
        {
            // The collection counts as default only with exactly one listener of exactly
            // DefaultTraceListener; a subclass of it, or any extra listener, makes it count as
            // configured.
            return listeners.Count == 1 &&
                   listeners[0].GetType() == typeof(DefaultTraceListener);
        }

        public static object CreateClassInstance(string className, Type baseType, string initializeData)
        {
            if (className.Length == 0)
                throw new ConfigurationErrorsException("An empty type name is not allwed.");

            // Type.GetType returns null for an unknown name, and types outside the calling
            // assembly and mscorlib need an assembly-qualified name.
            Type t = Type.GetType(className);

            if (t == null)
            {
                throw new ConfigurationErrorsException(string.Format("Could not find type {0}", className));
            }

            if (!baseType.IsAssignableFrom(t))
            {
                throw new ConfigurationErrorsException(string.Format("Type {0} does not inhert from {1}", t.FullName, baseType.FullName));
            }

            // Null or empty data selects the public parameterless constructor, and any other text
            // selects a public constructor taking one string, which receives that text.
            if (string.IsNullOrEmpty(initializeData))
            {
                ConstructorInfo defaultConstructor = t.GetConstructor(new Type[] { });
                if (defaultConstructor == null)
                {
                    throw new ConfigurationErrorsException(string.Format("Could not get Constructor() for class {0}", t.FullName));
                }

                return defaultConstructor.Invoke(new object[] { });
            }
            else
            {
                ConstructorInfo customConstructor = t.GetConstructor(new Type[] { typeof(string) });
                if (customConstructor == null)
                {
                    throw new ConfigurationErrorsException(string.Format("Could not get Constructor(string) for class {0}", t.FullName));
                }

                return customConstructor.Invoke(new object[] { initializeData });
            }
        }
    }
}
