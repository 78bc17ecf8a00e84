/*
 * Maps A linearly onto the natural log of B, so equal steps in A cover equal ratios in B; both B
 * ends must be positive.
 */
#region

using System;

#endregion

namespace Solrilor.Graph.Mappings
{
  public class LogarithmicMapping : FunctionMapping
  {
    public LogarithmicMapping(double minA, double maxA, double minB, double maxB)
      : base(minA, maxA, minB, maxB)
    {
    }

    protected override double func(double x)
    {
      return System.Math.Log(x);
    }

    protected override double ifunc(double x)
    {
      return System.Math.Exp(x);
    }
  }
}
