/*
 * Holds the result of one hit test: the point that was hit, the point where an insertion would go,
 * the sequence that was struck, whether its closing element was hit, and whether the hit lay above
 * it. Every value is set once in the constructor and is only read after that. HitBelow is derived
 * from HitAbove, so exactly one of the two is true.
 */
using System.Drawing;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    public class HitSequenceInfo
    {
        private PointF _hitPoint;
        private PointF _insertPoint;
        private AbstractSequence _hitSequence;
        private bool _hitCloseElement;
        /// <summary>
        /// The only vertical-side state; HitBelow is computed from it.
        /// </summary>
        private bool _hitAbove;

        public HitSequenceInfo(PointF hitPoint, PointF insertPoint, AbstractSequence hitSequence, bool hitCloseElement, bool hitAbove)
        {
            HitPoint = hitPoint;
            InsertPoint = insertPoint;
            HitSequence = hitSequence;
            HitCloseElement = hitCloseElement;
            HitAbove = hitAbove;
        }

        public PointF HitPoint
        {
            get
            {
                return _hitPoint;
            }
            private set
            {
                _hitPoint = value;
            }
        }

        public PointF InsertPoint
        {
            get
            {
                return _insertPoint;
            }
            private set
            {
                _insertPoint = value;
            }
        }

        public AbstractSequence HitSequence
        {
            get
            {
                return _hitSequence;
            }
            private set
            {
                _hitSequence = value;
            }
        }

        public bool HitCloseElement
        {
            get
            {
                return _hitCloseElement;
            }
            private set
            {
                _hitCloseElement = value;
            }
        }

        public bool HitAbove
        {
            get
            {
                return _hitAbove;
            }
            private set
            {
                _hitAbove = value;
            }
        }

        public bool HitBelow
        {
            get
            {
                // Always the opposite of HitAbove, with no field of its own.
                return !HitAbove;
            }
        }
    }
}
