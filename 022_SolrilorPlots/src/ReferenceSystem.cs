/*
 * Keeps one process-wide list that pairs objects with generated GUID strings; the list is created
 * on the first access to Instance. Lookups and removal match objects with Equals.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.Plots
{
    public class ReferenceSystem
    {

        private static ReferenceSystem _system;
        private List<ReferencePair> _ReferencePairList = new List<ReferencePair>();

        private ReferenceSystem() { }

        public static ReferenceSystem Instance
        {
            get
            {
                if (_system == null)
                {
                    _system = new ReferenceSystem();
                }
                return _system;
            }
        }

        public void ClearReferenceList()
        {
            _ReferencePairList.Clear();
        }

        /// <summary>
        /// Registering the same object twice adds a second pair with a different GUID.
        /// </summary>
        public void RegisterObject(object obj)
        {
            Guid newGuid = Guid.NewGuid();
            _ReferencePairList.Add(new ReferencePair(obj, newGuid.ToString()));
        }

        public string GetReference(object obj)
        {
            foreach (ReferencePair pair in _ReferencePairList)
            {
                if (pair.obj.Equals(obj))
                {
                    return pair.reference;
                }
            }
            // An object that was never registered gets an empty string.
            return "";
        }

        public void RemoveReference(object obj)
        {
            ReferencePair temp = null;
            foreach (ReferencePair pair in _ReferencePairList)
            {
                // The loop keeps the last match, so only that pair is removed; with no match,
                // Remove(null) removes nothing.
                if (pair.obj.Equals(obj))
                {
                    temp = pair;
                }
            }

            _ReferencePairList.Remove(temp);

        }

        public class ReferencePair
        {
               public object obj;
               public string reference;
               public bool ReferenceInUse;

               public ReferencePair(object obj, string reference)
               {
                   this.obj = obj;
                   this.reference = reference;
                   
               }
        }

    }
}
