using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Solrilor.Utils.Collections;
using Solrilor.Interfaces.Application;
using Solrilor.Utils.Events;

namespace Solrilor.DataSources
{
    /// <summary>
    /// Represents a manager for all reference objects.
    /// </summary>
    public class ReferenceManager : ISuspendEvents
    {
        #region Constructor/Singleton
        private static ReferenceManager _instance = null;

        /// <summary>
        /// Get the only instance of the <see cref="ReferenceManager"/>.
        /// </summary>
        public static ReferenceManager Instance
        {
            get 
            {
                // Created on first access; every caller then shares this one registry.
                if (_instance == null)
                {
                    _instance = new ReferenceManager();
                }
                return _instance;
            }
        }
        
        private ReferenceManager()
        {
        }
        #endregion

        #region Fields
        private List<IReferenceObject> _references = new List<IReferenceObject>();
        private List<int> _referenceCount = new List<int>();
        private int _suspendEventCount = 0;
        #endregion

        #region Properties

        /// <summary>
        /// Gets all reference objects.
        /// </summary>
        public ReadOnlyCollection<IReferenceObject> References
        {
            get
            {
                // Wraps the live list without copying, so the returned collection shows later
                // additions and removals.
                return new ReadOnlyCollection<IReferenceObject>(_references);
            }
        }

        /// <summary>
        /// A delegate is to be called before creating a new reference.
        /// The <see cref="Func"/> parameter is the name of the reference.
        /// It returns a bool value indicating whether to create the reference or not.
        /// </summary>
        public Func<string, bool> BeforeCreating { get; set; }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when the the <see cref="IReferenceObject"/> changed.
        /// </summary>
        public event EventHandler<ReferenceEventArgs> ReferenceChanged;

        /// <summary>
        /// Occurs when the the <see cref="IReferenceObject"/> changed
        /// and event aren't suspended.
        /// </summary>
        public event EventHandler<ReferenceEventArgs> SuspendableReferenceChanged;

        /// <summary>
        /// Raises the ReferenceChanged event.
        /// </summary>
        /// <param name="type">type of change</param>
        /// <param name="reference">reference object</param>
        protected void RaiseReferenceChangedEvent(RefChangeType type, IReferenceObject reference)
        {
            if (ReferenceChanged != null)
            {
                ReferenceChanged(this, new ReferenceEventArgs(type, reference));
            }
        }
        /// <summary>
        /// Raises the SuspendableReferenceChanged events if events not suspended.
        /// </summary>
        /// <param name="type">Type of changed</param>
        /// <param name="reference">reference object</param>
        protected void RaiseSuspendableReferenceChangedEvent(RefChangeType type, IReferenceObject reference)
        {
            // While the count is above zero, changes are dropped rather than queued, and nothing
            // is replayed on resume. ReferenceChanged is not affected.
            if (_suspendEventCount > 0)
            {
                return;
            }
            if (SuspendableReferenceChanged != null)
            {
                SuspendableReferenceChanged(this, new ReferenceEventArgs(type, reference));
            }
        }

        private void reference_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only "Data" and "Name" are forwarded; other property changes raise no event.
            if (e.PropertyName.Equals("Data"))
            {
                RaiseReferenceChangedEvent(RefChangeType.DataChanged, (IReferenceObject)sender);
                RaiseSuspendableReferenceChangedEvent(RefChangeType.DataChanged, (IReferenceObject)sender);
            }
            else if (e.PropertyName.Equals("Name"))
            {
                RaiseReferenceChangedEvent(RefChangeType.NameChanged, (IReferenceObject)sender);
                RaiseSuspendableReferenceChangedEvent(RefChangeType.NameChanged, (IReferenceObject)sender);
            }
        }

        #endregion
           

        /// <summary>
        /// Find a <see cref="IReferenceObject"/> with specified name.
        /// </summary>
        /// <param name="name">The reference name</param>
        /// <returns>If found the <see cref="IReferenceObject"/>, otherwise null.</returns>
        public IReferenceObject FindReference(string name)
        {
            // Searches with index -1 only, so every name lookup in this class ignores objects with
            // any other Index.
            return FindReference(name, -1);
        }

        /// <summary>
        /// Return the index of the specified <see cref="IReferenceObject"/>
        /// in the <see cref="ReferenceManager"/>.
        /// </summary>
        /// <param name="refObj">The <see cref="IReferenceObject"/>.</param>
        /// <returns>The index value</returns>
        public int IndexOfReference(IReferenceObject refObj)
        {
            // Returns -1 when the object is not in the manager.
            return this.References.IndexOf(refObj);
        }

        /// <summary>
        /// Search for a <see cref="IReferenceObject"/> with specified name and index.
        /// </summary>
        /// <param name="name">The reference name</param>
        /// <param name="index">Reference object index</param>
        /// <returns>If reference found return the <see cref="IReferenceObject"/>, otherwise null.</returns>
        public IReferenceObject FindReference(string name, int index)
        {
            // Only objects whose Index is -1 match, and the name comparison ignores case, so
            // "REF1" finds "ref1".
            return References.Find(item => item.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && item.Index == index);
        }

        /// <summary>
        /// Create a new reference object.
        /// </summary>
        /// <returns>Created reference object.</returns>
        public IReferenceObject CreateReference()
        {
            string name = GetUniqueReferenceName();

            return GetOrCreateReference(name);
        }

        /// <summary>
        /// Creates a reference object for given <paramref name="name"/>.
        /// The reference name should be unique within the application.
        /// </summary>
        /// <param name="name">Name for the new reference</param>
        /// <returns>On success the new reference, otherwise null.</returns>
        public IReferenceObject GetOrCreateReference(string name)
        {
            IReferenceObject ret = FindReference(name);
            if (ret == null)
            {
                // The callback is asked only when no match exists; an existing reference is
                // returned without asking.
                if (BeforeCreating != null)
                {
                    bool contin = BeforeCreating(name);
                    if (!contin)
                    {
                        // Returns null: nothing is added and no events are raised.
                        return ret;
                    }
                }

                ret = new ReferenceObject(name);
                // Subscribe before adding so later name and data changes are forwarded to
                // listeners.
                ret.PropertyChanged += reference_PropertyChanged;
                _references.Add(ret);

                // The unsuspendable event is always raised before the suspendable one, here and in
                // every other change.
                RaiseReferenceChangedEvent(RefChangeType.Added, ret);
                RaiseSuspendableReferenceChangedEvent(RefChangeType.Added, ret);
            }

            return ret;
        }


        /// <summary>
        /// Return a reference object with given name or null if reference not exists.
        /// </summary>
        /// <param name="name">Reference name</param>
        /// <returns></returns>
        public IReferenceObject GetReference(string name)
        {
            return FindReference(name);
        }

        /// <summary>
        /// Gets a unique reference name within the session.
        /// </summary>
        /// <returns></returns>
        public string GetUniqueReferenceName()
        {
            IReferenceObject ret;
            int count = 1;
            string tmpName;
            do 
            {
                // Tries "ref1", "ref2", … and returns the first free one; with "ref1" and "ref2"
                // taken it returns "ref3". Because lookup ignores case, an existing "Ref1" also
                // blocks "ref1".
                tmpName = "ref" + count;
                ret = FindReference(tmpName);
                // The increment happens after the lookup, so tmpName still holds the name just
                // checked when the loop ends.
                count++;
            } while (ret != null);

            return tmpName;
        }
        
        /// <summary>
        /// Removes the specified <see cref="IReferenceObject"/>.
        /// </summary>
        /// <param name="reference">The reference object to remove.</param>
        public void RemoveReference(IReferenceObject reference)
        {
            if (reference == null)
            {
                return;
            }
            // Unsubscribe so a removed object's later changes no longer reach this manager's
            // listeners.
            reference.PropertyChanged -= reference_PropertyChanged;
            _references.Remove(reference);

            // Removed events are raised whether or not the object was in the list.
            RaiseReferenceChangedEvent(RefChangeType.Removed, reference);
            RaiseSuspendableReferenceChangedEvent(RefChangeType.Removed, reference);
        }

        /// <summary>
        /// Removes all reference objects
        /// </summary>
        public void ClearReferences()
        {
            while (_references.Count > 0)
            {
                // Removing from the end one by one raises a Removed event pair for every object;
                // each call shortens the list, which ends the loop.
                RemoveReference(_references[_references.Count - 1]);
            }
        }

        #region ISuspendEvents Members

        /// <summary>
        /// Suspend events raised to prevent unnecessary event generating
        /// for objects performing multiple actions.
        /// </summary>
        /// <remarks>
        /// The suspend count will be incremented.
        /// </remarks>
        public void SuspendEvents()
        {
            // Suspensions nest: two calls need two ResumeEvents calls, or one with
            // resumeImmediately, before events flow again.
            _suspendEventCount++;
        }

        /// <summary>
        /// Resume events raised to generating event again.
        /// </summary>
        public void ResumeEvents()
        {
            this.ResumeEvents(false);
        }

        /// <summary>
        /// Resume events raised to generating event again.
        /// </summary>
        /// <param name="fireLastEvent">True to fire the last event when resuming, otherwise false.</param>
        /// <remarks>
        /// The suspend count will be decremented.
        /// </remarks>
        public void ResumeEvents(bool fireLastEvent)
        {
            this.ResumeEvents(fireLastEvent, false);
        }

        /// <summary>
        /// Resume events raised to generating event again.
        /// </summary>
        /// <param name="fireLastEvent">True to fire the last event when resuming, otherwise false.</param>
        /// <param name="resumeImmediately">True to force the suspend count to be reset to zero,
        /// otherwise false.</param>
        public void ResumeEvents(bool fireLastEvent, bool resumeImmediately)
        {
            // Resuming when nothing is suspended does nothing, so the count never goes below zero.
            if (_suspendEventCount == 0)
            {
                return;
            }
            if (resumeImmediately)
            {
                // Clears every nested suspension at once.
                _suspendEventCount = 0;
            }
            else
            {
                _suspendEventCount--;
            }
        }
        #endregion
    }

    /// <summary>
    /// Provides method data for the <see cref="ReferenceManager.ReferenceChanged"/>
    /// and <see cref="ReferenceManager.SuspendableReferenceChanged"/> events.
    /// </summary>
    public class ReferenceEventArgs : EventArgs
    {
        private RefChangeType _type;
        private IReferenceObject _reference;

        /// <summary>
        /// Constructor for <see cref="ReferenceEventArgs"/>.
        /// </summary>
        /// <param name="type">Type of change</param>
        /// <param name="reference"><see cref="IReferenceObject"/> of the changed</param>
        public ReferenceEventArgs(RefChangeType type, IReferenceObject reference)
        {
            this.ChangeType = type;
            this._reference = reference;
        }

        /// <summary>
        /// Gets the <see cref="RefChangeType"/> change type.
        /// </summary>
        public RefChangeType ChangeType
        {
            get { return _type; }
            private set { _type = value; }
        }

        /// <summary>
        /// Gets the <see cref="IReferenceObject"/> of the changed.
        /// </summary>
        public IReferenceObject Reference
        {
            get { return _reference; }
            private set { _reference = value; }
        }
    }
}
