/*
 * Maps A onto B along a straight line through (a1, b1) and (a2, b2), and recomputes the slope and
 * offset whenever the domains change.
 */
#region

using Solrilor.Graph.Misc;

#endregion

namespace Solrilor.Graph.Mappings
{
  public class LinearMapping : IntervalBijection
  {
    protected double factor;
    protected double constant;

    public LinearMapping(double a1, double a2, double b1, double b2)
      : base(a1, a2, b1, b2)
    {
    }

    public override double MapAToB(double x)
    {
      if (!valid)
      {
        return double.NaN;
      }
      // Example with A [0,100] and B [10,20]: factor is 0.1 and constant is 10, so A 50 maps to 15
      // and MapBToA(15) returns 50.
      return x*factor + constant;
    }

    public override double MapBToA(double x)
    {
      if (!valid)
        return double.NaN;
      return (x - constant)/factor;
    }

    public override double[] MapAToB(double[] x)
    {
      return MapAToB(x, 0, x.Length);
    }

    /// <summary>
    /// from + length must lie within x; the output is always length long and starts at index 0.
    /// </summary>
    public override double[] MapAToB(double[] x, int from, int length)
    {
      var d = new double[length];
      if (!valid)
      {
        for (int i = 0; i < length; i++)
        {
          d[i] = double.NaN;
        }
        return d;
      }
      int j = 0;
      for (int i = from; i < from + length; i++, j++)
      {
        d[j] = x[i]*factor + constant;
      }
      return d;
    }

    public override double[] MapBToA(double[] x)
    {
      return MapBToA(x, 0, x.Length);
    }

    public override double[] MapBToA(double[] x, int from, int length)
    {
      var d = new double[length];
      if (!valid)
      {
        for (int i = 0; i < length; i++)
        {
          d[i] = double.NaN;
        }
        return d;
      }
      double invFactor = 1.0/factor;
      int j = 0;
      for (int i = from; i < from + length; i++)
      {
        d[j] = (x[i] - constant)*invFactor;
        j++;
      }
      return d;
    }

    protected override void SetDomains(double a1, double a2, double b1, double b2)
    {
      base.SetDomains(a1, a2, b1, b2);
      if (valid)
      {
        // A reversed B with b2 below b1 gives a negative factor, which every mapping method
        // handles unchanged.
        factor = (b2 - b1)/(a2 - a1);
        constant = b1 - a1*factor;
      }
      else
      {
        factor = 0;
        constant = 0;
      }
    }

    /// <summary>
    /// This is the absolute slope, so reversed domains still give a positive density.
    /// </summary>
    public override double Density()
    {
      return System.Math.Abs((b2 - b1)/(a2 - a1));
    }
  }
}
