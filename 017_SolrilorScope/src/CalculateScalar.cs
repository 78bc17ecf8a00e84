/*
 * Declares a parameterless, void-returning delegate type for use as a callback in the
 * Solrilor.Scope namespace.
 */
namespace Solrilor.Scope
{
    public delegate void CalculateScalar();
}
