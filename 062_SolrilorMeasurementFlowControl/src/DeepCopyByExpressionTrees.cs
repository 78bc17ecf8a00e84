// Stands in for the DeepCopyByExpressionTrees source snippet (a third-party file that is not to be
// had): a deep copy of an object graph, here done field by field through reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Copies every object of a graph once (shared references and cycles stay as they are).
    /// Strings, primitives, enums, delegates, reflection objects, MarshalByRefObjects (controls)
    /// and objects owning unmanaged resources (those with a finalizer) are not copied but shared
    /// with the original.
    /// </summary>
    public static class DeepCopyByExpressionTrees
    {
        public static T DeepCopyByExpressionTree<T>(T original, Dictionary<object, object> copiedReferencesDict)
        {
            return (T)Copy(original, copiedReferencesDict ?? new Dictionary<object, object>(ReferenceComparer.Instance));
        }

        private static object Copy(object original, Dictionary<object, object> copies)
        {
            if (original == null || IsShared(original.GetType()))
                return original;

            object copy;
            if (copies.TryGetValue(original, out copy))
                return copy;

            Type type = original.GetType();
            if (type.IsArray)
            {
                Array array = (Array)original;
                Array arrayCopy = (Array)array.Clone();
                copies.Add(original, arrayCopy);
                if (!IsShared(type.GetElementType()))
                {
                    int[] index = new int[array.Rank];
                    for (int i = 0; i < array.Length; i++)
                    {
                        // The i-th element, the last dimension running fastest.
                        int rest = i;
                        for (int d = array.Rank - 1; d >= 0; d--)
                        {
                            index[d] = array.GetLowerBound(d) + rest % array.GetLength(d);
                            rest /= array.GetLength(d);
                        }
                        arrayCopy.SetValue(Copy(array.GetValue(index), copies), index);
                    }
                }
                return arrayCopy;
            }

            copy = FormatterServices.GetUninitializedObject(type);
            copies.Add(original, copy);
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(copy, Copy(field.GetValue(original), copies));
                }
            }
            return copy;
        }

        private static bool IsShared(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Pointer)
                || typeof(Delegate).IsAssignableFrom(type) || typeof(MemberInfo).IsAssignableFrom(type)
                || typeof(MarshalByRefObject).IsAssignableFrom(type))
                return true;

            MethodInfo finalizer = type.GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return finalizer != null && finalizer.DeclaringType != typeof(object);
        }

        private class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
