using System;

namespace Solrilor.Annotations
{
    /// <summary>
    /// Marks a parameter or return value that is never null (a code-analysis hint, no run-time check).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method | AttributeTargets.ReturnValue)]
    internal sealed class NotNullAttribute : Attribute
    {
    }
}
