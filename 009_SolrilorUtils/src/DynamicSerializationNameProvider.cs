using System.Reflection;

namespace Solrilor.Utils
{
	/// <summary>
	/// Builds storage names from the code itself, so that a name follows its class and member.
	/// </summary>
	public static class DynamicSerializationNameProvider
	{
		/// <summary>
		/// The full name of the declaring type and the member, e.g. the getter of Diagram.Key gives
		/// "Solrilor.MeasurementFlowControl.Diagram.Key". returnParameter describes the value the
		/// method returns.
		/// </summary>
		public static string CreateIdentifier(MethodBase method, out ParameterInfo returnParameter)
		{
			MethodInfo methodInfo = method as MethodInfo;
			returnParameter = methodInfo != null ? methodInfo.ReturnParameter : null;
			string name = method.Name;
			if (method.IsSpecialName && (name.StartsWith("get_") || name.StartsWith("set_")))
				name = name.Substring(4);
			return method.DeclaringType.FullName + "." + name;
		}
	}
}
