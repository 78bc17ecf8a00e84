/*
 * Value kinds: number, string, bool, and number or string arrays.
 */
namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    public enum VhmParameterType { Number,String, Bool, NumberArray, StringArray };
}
