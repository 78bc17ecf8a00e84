using System;
using System.Reflection;
using System.Collections.Generic;

namespace Solrilor.Plugin.Utils
{
	public static class InspectorTools
	{
		public static IList<Type> SearchCompatibleTypes(Assembly assembly, Type type)
		{
			return SearchCompatibleTypes(assembly, type, true);
		}
		
		/// <summary>
		/// Returns the public, non-abstract classes assignable to the given type, including the
		/// type itself when it qualifies. The list is empty when nothing matches.
		/// </summary>
		public static IList<Type> SearchCompatibleTypes(Assembly assembly, Type type, bool requireDefaultConstructor)
		{
			List<Type> compatibleTypes = new List<Type>();
			
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// Types built on an assembly this runtime lacks (WPF under Mono) come back null;
				// the others are still searched.
				types = e.Types;
			}
			// find all compatible types
			foreach(Type subType in types) 
			{
				try
				{
					if (subType != null && subType.IsPublic && subType.IsClass && !subType.IsAbstract)
					{
						if (!requireDefaultConstructor || HasDefaultConstructor(subType))
						{
							if (type.IsAssignableFrom(subType))
							{
								compatibleTypes.Add(subType);
							}
						}
					}
				}
				catch (TypeLoadException)
				{
					// Mono loads a type's fields on first use: one with a field of such a type is skipped here.
				}
			}
			
			return compatibleTypes;
		}
		
		public static bool HasConstructor(Type type, Type[] arguments)
		{
			return true;
		}
		
		public static bool HasDefaultConstructor(Type type)
		{
			return HasConstructor(type, new Type[] {});
		}
	}
}
