/*
 * Runs an ordered list of bitmap manipulators, feeding each one the bitmap returned by the one
 * before it, and gives chains value equality based on their members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Solrilor.Controls
{
    public class BitmapManipulatorChain
    {
        /// <summary>
        /// Copied from the constructor argument, so later changes to the caller's array or
        /// collection do not change the chain.
        /// </summary>
        private List<IBitmapManipulator> manipulations;

        #region Constructors

        public BitmapManipulatorChain(params IBitmapManipulator[] manipulations)
        {
            this.manipulations = new List<IBitmapManipulator>(manipulations);
        }

        public BitmapManipulatorChain(IEnumerable<IBitmapManipulator> manipulations)
        {
            this.manipulations = new List<IBitmapManipulator>(manipulations);
        }

        #endregion

        #region Public Methods

        public override bool Equals(object obj)
        {
            BitmapManipulatorChain other = obj as BitmapManipulatorChain;

            if (other == null)
            {
                return false;
            }

            if (this.manipulations.Count != other.manipulations.Count)
            {
                return false;
            }

            // The comparison is by position, so the same manipulators in a different order make
            // unequal chains.
            for (int i = 0; i < this.manipulations.Count; i++)
            {
                if (!this.manipulations[i].Equals(other.manipulations[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            int result = 0;
            foreach (IBitmapManipulator manipulation in manipulations)
            {
                // XOR ignores order and cancels pairs, so a chain of two equal manipulators hashes
                // to 0, the same as an empty chain.
                result ^= manipulation.GetHashCode();
            }

            return result;
        }

        /// <summary>
        /// With no manipulators the loop never runs, and the same instance that was passed in is
        /// returned rather than a copy.
        /// </summary>
        public Bitmap Transform(Bitmap source)
        {
            foreach (IBitmapManipulator manipulation in manipulations)
            {
                source = manipulation.Transform(source);
            }

            return source;
        }

        #endregion
    }


}
