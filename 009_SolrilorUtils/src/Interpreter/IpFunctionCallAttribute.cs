using System;

namespace Solrilor.Utils.Interpreter
{
	/// <summary>
	/// Marks a static formula function of the form IpValue F(IIpContext ctx, string assignmentVar,
	/// IpValue[] args) that the interpreter may call by its method name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class IpFunctionCallAttribute : Attribute
	{
	}
}
