/*
 * Extension methods clear or set enum flag bits by converting the value and each flag to int,
 * combining them bitwise, and converting back to the value's runtime enum type.
 */
using System;

namespace Solrilor.Utils
{
    public static class EnumHelper
    {
        public static T ExcludeFlags<T>(this T source, params T[] flags) where T : System.Enum
        {
            int result = Convert.ToInt32(source);

            foreach (T flag in flags)
            {
                int value = Convert.ToInt32(flag);
                // Clearing 2 from 7 gives 5; a flag not set in the source changes nothing.
                result &= ~value;
            }
            return (T)Enum.ToObject(source.GetType(), result);
        }

        public static T IncludeFlags<T>(this T source, params T[] flags) where T : System.Enum
        {
            int result = Convert.ToInt32(source);

            foreach (T flag in flags)
            {
                int value = Convert.ToInt32(flag);
                result |= value;
            }
            return (T)Enum.ToObject(source.GetType(), result);
        }
    }
}
