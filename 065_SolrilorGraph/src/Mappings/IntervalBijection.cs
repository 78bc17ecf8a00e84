/*
 * Holds intervals A and B, a validity flag and limits on B, and provides view operations for
 * subclasses that map between the two. Every domain setter goes through SetDomains, which
 * subclasses override to recompute their coefficients after the checks here. The shift, stretch,
 * zoom and density methods compute a candidate B interval without changing any state. They return
 * the current DomainB when the mapping is invalid or the candidate breaks the limits, so callers
 * apply a result by assigning DomainB.
 */
#region

using System;
using Solrilor.Graph.Misc;

#endregion

namespace Solrilor.Graph.Mappings
{
  public abstract class IntervalBijection : Bijection
  {
    protected double a1;
    protected double a2;
    protected double b1;
    protected double b2;
    protected bool valid;
    protected double bMin;
    protected double bMax;
    protected double bMinDiffAbs;
    protected double bMinDiffRel;

    protected IntervalBijection(double a1, double a2, double b1, double b2)
    {
      // The limits are set before SetDomains because its check reads them; the call also reaches
      // subclass overrides before the subclass constructors run.
      bMin = -1.0E+300;
      bMax = 1.0E+300;
      bMinDiffAbs = 1.0E-250;
      bMinDiffRel = 2.220446049250313E-13;
      SetDomains(a1, a2, b1, b2);
    }

    /// <summary>
    /// A shallow field-by-field clone that keeps the domains, limits and validity.
    /// </summary>
    public override Bijection Copy()
    {
      return (Bijection) base.MemberwiseClone();
    }

    public virtual void SetDomainA(double a1, double a2)
    {
      SetDomains(a1, a2, b1, b2);
    }

    public virtual void SetDomainB(double b1, double b2)
    {
      SetDomains(a1, a2, b1, b2);
    }

    public Interval<double> DomainA
    {
      get { return new Interval<double>(a1, a2); }
      set { SetDomains(value.First, value.Last, b1, b2); }
    }

    public Interval<double> DomainB
    {
      get { return new Interval<double>(b1, b2); }
      set { SetDomains(a1, a2, value.First, value.Last); }
    }

    public double LimitBMin
    {
      get { return bMin; }
      set { bMin = value; }
    }

    public double LimitBMax
    {
      get { return bMax; }
      set { bMax = value; }
    }

    public double LimitBMinDiffAbs
    {
      get { return bMinDiffAbs; }
      set { bMinDiffAbs = value; }
    }

    public double LimitBMinDiffRel
    {
      get { return bMinDiffRel; }
      set { bMinDiffRel = value; }
    }

    public virtual Interval<double> ShiftBy(double distanceA)
    {
      if (!valid)
      {
        return DomainB;
      }
      // Linear example with A [0,100] and B [0,10]: ShiftBy(20) maps A -20 and A 80, giving B
      // [-2,8].
      double newB1 = MapAToB(a1 - distanceA);
      double newB2 = MapAToB(a2 - distanceA);
      if (CheckBLimits(newB1, newB2))
      {
        return new Interval<double>(newB1, newB2);
      }
      return DomainB;
    }

    public virtual Interval<double> ShiftTo(double x)
    {
      if (!valid)
      {
        return DomainB;
      }
      // Moves B value x to the middle of A: x 8 maps to A 80, the shift is 50 - 80 = -30, and the
      // result is B [3,13].
      double xa = (a1 + a2)/2.0 - MapBToA(x);
      return ShiftBy(xa);
    }

    public virtual Interval<double> Stretch(double coeA, double scaleFactor)
    {
      if (!valid)
      {
        return DomainB;
      }
      // Scales the A ends about coeA: factor 2 about 50 gives A -50 and 150, so B widens to
      // [-5,15], while factors below 1 narrow it.
      double newB1 = MapAToB(coeA + (a1 - coeA)*scaleFactor);
      double newB2 = MapAToB(coeA + (a2 - coeA)*scaleFactor);
      if (CheckBLimits(newB1, newB2))
      {
        return new Interval<double>(newB1, newB2);
      }
      return DomainB;
    }

    public virtual Interval<double> Stretch(double scaleFactor)
    {
      return Stretch((a1 + a2)/2.0, scaleFactor);
    }

    public virtual Interval<double> ZoomIn(double locationA1, double locationA2)
    {
      if (!valid)
      {
        return DomainB;
      }
      double newB1 = MapAToB(locationA1);
      double newB2 = MapAToB(locationA2);
      if (CheckBLimits(newB1, newB2))
      {
        return new Interval<double>(newB1, newB2);
      }
      return DomainB;
    }

    public virtual Interval<double> ZoomOut(double locationA1, double locationA2)
    {
      if (!valid)
      {
        return DomainB;
      }
      // The inverse of ZoomIn: selecting A [25,75] gives d2 200 and newA1 -50, so B becomes
      // [-5,15] with the old window filling its middle half. An empty selection yields non-finite
      // ends, which CheckBLimits rejects.
      double d1 = a2 - a1;
      double d2 = d1*d1/(locationA2 - locationA1);
      double newA1 = a1 - (locationA1 - a1)*d2/d1;
      double newB1 = MapAToB(newA1);
      double newB2 = MapAToB(newA1 + d2);
      if (CheckBLimits(newB1, newB2))
      {
        return new Interval<double>(newB1, newB2);
      }
      return DomainB;
    }

    public virtual Interval<double> TransferRatio(IntervalBijection other)
    {
      return SetDensity(other.Density());
    }

    public virtual Interval<double> SetDensity(double density)
    {
      if (!valid)
      {
        return DomainB;
      }
      if (!AuxMath.IsFinite(density))
      {
        return DomainB;
      }
      // Stretching by the ratio of target to current density scales the width of B by that ratio,
      // so 0.2 against 0.1 stretches by 2.
      double coef = density/Density();
      return Stretch(coef);
    }

    protected virtual void SetDomains(double a1, double a2, double b1, double b2)
    {
      this.a1 = a1;
      this.a2 = a2;
      this.b1 = b1;
      this.b2 = b2;
      valid = true;
      // The values are stored even when they fail, so the getters report them while mapping calls
      // return NaN.
      if (!AuxMath.AreFinite(a1, a2) || AuxMath.RelativeDifference(a1, a2) < 2.220446049250313E-14 ||
          !CheckBLimits(b1, b2))
      {
        valid = false;
      }
    }

    protected virtual bool CheckBLimits(double b1, double b2)
    {
      if (!AuxMath.AreFinite(b1, b2))
      {
        return false;
      }
      if ((b1 < bMin) || (b2 < bMin))
      {
        return false;
      }
      if ((b1 > bMax) || (b2 > bMax))
      {
        return false;
      }
      // The order of the ends does not matter, because only the absolute gap and the magnitudes
      // are checked.
      double d1 = System.Math.Abs(b1 - b2);
      if (d1 < bMinDiffAbs)
      {
        return false;
      }
      if (d1 == 0)
      {
        return false;
      }
      // The gap is measured relative to the larger magnitude: B [1e6, 1e6 + 1e-8] gives 1e-14,
      // which is below the default limit, so it is rejected.
      double d2 = d1/System.Math.Max(System.Math.Abs(b1), System.Math.Abs(b2));
      if (d2 < bMinDiffRel)
      {
        return false;
      }
      return true;
    }

    public abstract double Density();
  }
}
