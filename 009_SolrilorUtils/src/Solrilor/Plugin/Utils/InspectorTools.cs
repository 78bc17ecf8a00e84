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
			
			Type[] types = assembly.GetTypes();
			// find all compatible types
			foreach(Type subType in assembly.GetTypes()) 
			{
				if (subType.IsPublic && subType.IsClass && !subType.IsAbstract)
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
			
			return compatibleTypes;
		}
		
		public static bool HasConstructor(Type type, Type[] arguments)
		{
			bool hasConstructor = true;
			return hasConstructor;
		}
		
		public static bool HasDefaultConstructor(Type type)
		{
			return HasConstructor(type, new Type[] {});
		}
	}
}
