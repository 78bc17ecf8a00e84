/*
 * Maps domain A onto domain B through a transform: A is mapped linearly onto func(B), and ifunc
 * carries the results back to B. SetDomains derives factor and constant from the transformed B
 * ends. Every mapping call returns NaN while the domains are invalid.
 */
#region

using Solrilor.Graph.Misc;

#endregion

namespace Solrilor.Graph.Mappings
{
  public abstract class FunctionMapping : IntervalBijection
  {
    protected double factor;
    protected double constant;

    public FunctionMapping(double a1, double a2, double b1, double b2)
      : base(a1, a2, b1, b2)
    {
    }

    /// <summary>
    /// Logarithmic example with A [0,100] and B [1,100]: factor is ln 100 / 100 ≈ 0.0461 and
    /// constant is 0, so A 50 maps to exp(2.303) ≈ 10.
    /// </summary>
    public override double MapAToB(double x)
    {
      if (!valid)
        return double.NaN;
      return this.ifunc(x*factor + constant);
    }

    public override double MapBToA(double x)
    {
      if (!valid)
        return double.NaN;
      return (this.func(x) - constant)/factor;
    }

    public override double[] MapAToB(double[] x)
    {
      return MapAToB(x, 0, x.Length);
    }

    /// <summary>
    /// There is no bounds check, so from + length must stay within x; the result always has length
    /// entries starting at index 0.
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
        d[j] = this.ifunc(x[i]*factor + constant);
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
      // Multiplying by the precomputed reciprocal saves one division per element.
      double invFactor = 1.0/factor;
      int j = 0;
      for (int i = from; i < from + length; i++, j++)
      {
        d[j] = (this.func(x[i]) - constant)*invFactor;
      }
      return d;
    }

    /// <summary>
    /// This is the absolute slope in transformed space, which equals the absolute factor.
    /// </summary>
    public override double Density()
    {
      return System.Math.Abs((func(b2) - func(b1))/(a2 - a1));
    }

    protected override void SetDomains(double a1, double a2, double b1, double b2)
    {
      base.SetDomains(a1, a2, b1, b2);
      if (valid)
      {
        double fb1 = this.func(b1);
        double fb2 = this.func(b2);
        // Ends whose transform is not finite, such as the log of zero or of a negative B, make the
        // mapping invalid.
        if (!AuxMath.AreFinite(fb1, fb2))
        {
          valid = false;
        }
        else
        {
          factor = (fb2 - fb1)/(a2 - a1);
          constant = fb1 - a1*factor;
          if (!AuxMath.AreFinite(factor, constant))
          {
            valid = false;
          }
        }
      }
      // Zeroing the coefficients keeps an invalid mapping from holding stale values.
      if (!valid)
      {
        factor = 0;
        constant = 0;
      }
    }

    protected abstract double func(double x);
    protected abstract double ifunc(double x);
  }
}
