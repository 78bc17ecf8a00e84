/*
 * An input entry type that has no members.
 */
namespace Solrilor.TransPC.Devices.Connectors
{
	internal class VhmInternalInput
	{
	}
}
