using System;
using System.Drawing;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Mappings;
using Solrilor.Graph.Misc;

namespace Solrilor.Graph.Scales
{
    /// <summary>
    /// The scaling of one plot axis: an invisible element laid out over the plot area whose
    /// mapping turns screen millimetres (domain A) into values (domain B). The value domain is
    /// kept in a ValueHolder that several axes may share; setting it updates every scaling on it.
    /// </summary>
    public abstract class CartesianAxisScaling : DrawingElement
    {
        private IntervalBijection _mapping;
        private ValueHolder<Interval<double>> _domainValueHolder;

        protected CartesianAxisScaling(IntervalBijection mapping, ValueHolder<Interval<double>> domainValueHolder)
        {
            _mapping = mapping;
            DomainValueHolder = domainValueHolder;
        }

        /// <summary>
        /// Raised when the value domain or the screen range changed.
        /// </summary>
        public event EventHandler DomainChanged;

        /// <summary>
        /// A new mapping (e.g. logarithmic instead of linear) takes the domain when the holder
        /// next reports a change; the screen range is set on the next layout.
        /// </summary>
        public IntervalBijection Mapping
        {
            get { return _mapping; }
            set
            {
                _mapping = value;
                RaiseDomainChanged();
            }
        }

        public Interval<double> Domain
        {
            get { return _mapping.DomainB; }
        }

        public ValueHolder<Interval<double>> DomainValueHolder
        {
            get { return _domainValueHolder; }
            set
            {
                if (_domainValueHolder != null)
                    _domainValueHolder.ChangedEvent -= DomainValueHolder_ChangedEvent;
                _domainValueHolder = value;
                if (_domainValueHolder == null)
                    return;
                _domainValueHolder.ChangedEvent += DomainValueHolder_ChangedEvent;
                ApplyDomain(_domainValueHolder.Value);
            }
        }

        private void DomainValueHolder_ChangedEvent(object sender, HolderEventArgs<Interval<double>> e)
        {
            // The holder's value, not the event's: a change may also be announced without a value.
            ApplyDomain(_domainValueHolder.Value);
        }

        private void ApplyDomain(Interval<double> domain)
        {
            _mapping.DomainB = domain;
            RaiseDomainChanged();
        }

        private void RaiseDomainChanged()
        {
            if (DomainChanged != null)
                DomainChanged(this, EventArgs.Empty);
            NeedsRedraw();
        }

        public virtual void SetDomain(double min, double max)
        {
            SetDomain(new Interval<double>(min, max));
        }

        public void SetDomain(Interval<double> domain)
        {
            if (_domainValueHolder != null)
                _domainValueHolder.Value = domain;
            else
                ApplyDomain(domain);
        }

        /// <summary>
        /// Screen position (mm) of the value.
        /// </summary>
        public double ToScreen(double value)
        {
            return _mapping.MapBToA(value);
        }

        public double FromScreen(double screen)
        {
            return _mapping.MapAToB(screen);
        }

        /// <summary>
        /// Screen positions (mm) of the domain's first and last value.
        /// </summary>
        public Interval<double> ScreenRange
        {
            get { return _mapping.DomainA; }
        }

        public double ScreenMin
        {
            get { return Math.Min(ScreenRange.First, ScreenRange.Last); }
        }

        public double ScreenMax
        {
            get { return Math.Max(ScreenRange.First, ScreenRange.Last); }
        }

        /// <summary>
        /// The screen range the scaling covers inside its inner bounds.
        /// </summary>
        protected abstract Interval<double> GetScreenRange(RectangleF inner);

        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            base.SetDrawingBounds(bounds, c);
            Interval<double> range = GetScreenRange(InnerBounds);
            if (range != _mapping.DomainA)
            {
                _mapping.DomainA = range;
                RaiseDomainChanged();
            }
        }
    }

    /// <summary>
    /// Horizontal scaling: values grow from the left edge to the right edge.
    /// </summary>
    public class XScaling : CartesianAxisScaling
    {
        public XScaling(IntervalBijection mapping, ValueHolder<Interval<double>> domainValueHolder, string unit)
            : base(mapping, domainValueHolder)
        {
            XAxisSIUnit = unit;
        }

        /// <summary>
        /// SI unit of the x values (e.g. "s").
        /// </summary>
        public string XAxisSIUnit { get; set; }

        protected override Interval<double> GetScreenRange(RectangleF inner)
        {
            return new Interval<double>(inner.Left, inner.Right);
        }
    }

    /// <summary>
    /// Vertical scaling: values grow from the bottom edge to the top edge.
    /// </summary>
    public class YScaling : CartesianAxisScaling
    {
        public YScaling(IntervalBijection mapping, ValueHolder<Interval<double>> domainValueHolder)
            : base(mapping, domainValueHolder)
        {
        }

        protected override Interval<double> GetScreenRange(RectangleF inner)
        {
            return new Interval<double>(inner.Bottom, inner.Top);
        }
    }
}
