/*
 * Stores one IpValue together with a usage flag and a failure counter. Any read or write of
 * MemoryObject marks the object as hit and clears the counter. Only ResetHit clears the flag. The
 * counter grows only through IncrementFailCount.
 */
namespace Solrilor.FormulaInterface
{
    public class FormulaMemoryObject
    {
        private int _count;
        private bool _hit;
        private IpValue _obj;

        public FormulaMemoryObject()
        {
            ResetFailCount();
            _hit = false;
        }

        public FormulaMemoryObject(IpValue obj)
        {
            _obj = obj;
            ResetFailCount();
            _hit = false;
        }

        public void Hit()
        {
            _hit = true;
            ResetFailCount();
        }

        public bool WasHit
        {
            get { return _hit; }
        }

        public void ResetHit()
        {
            _hit = false;
        }

        public void ResetFailCount()
        {
            _count = 0;
        }

        public void IncrementFailCount()
        {
            _count++;
        }

        public int FailCount
        {
            get { return _count; }
        }


        public IpValue MemoryObject
        {
            // Even a read counts as a use. Example: after two IncrementFailCount calls FailCount
            // is 2, and one read of this getter sets it back to 0.
            get
            {
                Hit();
                return _obj;
            }
            set
            {
                _obj = value;
                Hit();
            }
        }
    }
}
