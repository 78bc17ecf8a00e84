// Stand-in for the cancellation hook of the Meta.Numerics build the code was written against
// (Meta.Numerics is not served): long computations call CheckCancellation, which throws to stop.
using System;

namespace Meta.Numerics
{
    /// <summary>Shared hook that long-running computations call between steps.</summary>
    public class CancellationContext
    {
        /// <summary>The one context every computation consults.</summary>
        public static CancellationContext Context { get; } = new CancellationContext();

        /// <summary>Called between steps; throws to cancel. Null means never cancel.</summary>
        public Action CheckCancellation { get; set; }

        internal void Check()
        {
            CheckCancellation?.Invoke();
        }
    }
}
