/*
 * An open HDF5 group that holds three child maps: subgroups, attributes and datasets. The
 * constructor builds the group and dataset maps and, when it is given a stack, enumerates the
 * group's contents; attributes stay unloaded until first requested. The Close* methods detach one
 * open child by name without deleting it from the file. Close tears down all children before
 * closing the native group id. CheckForCycles walks the loaded subgroup tree with a stack of the
 * ids on the current path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HDF5.Library.Native;

namespace HDF5
{
    partial class InternalGroup : InternalObject
    {
        public InternalGroupDictionary groups;
        public InternalAttributeDictionary attributes;
        public InternalDatasetDictionary datasets;

        /// <summary>
        /// Finds the child by scanning wrapper names rather than looking up the key, then forgets
        /// the entry and closes the wrapper. Returns false when no open child has that name.
        /// </summary>
        public bool CloseGroup(string name)
        {
            Group gp = null;
            foreach (var itm in this.groups.Values)
            {
                if (itm.Name != null && itm.Name.Equals(name))
                {
                    gp = itm;
                    break;
                }
            }
            if (gp != null)
            {
                this.groups.RemoveFromDictionary(name);
                gp.Close();
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        public bool CloseAttribute(string name)
        {
            Attribute tmp = null;
            // Goes through the Attributes property, not the field, because the field may still be
            // null before first use.
            foreach (var itm in this.Attributes.Values)
            {
                if (itm.Name != null && itm.Name.Equals(name))
                {
                    tmp = itm;
                    break;
                }
            }
            if (tmp != null)
            {
                this.Attributes.RemoveFromDictionary(name);
                tmp.Close();
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        public bool CloseDataset(string name)
        {
            Dataset tmp = null;
            foreach (var itm in this.datasets.Values)
            {
                if (itm.Name != null && itm.Name.Equals(name))
                {
                    tmp = itm;
                    break;
                }
            }
            if (tmp != null)
            {
                this.datasets.RemoveFromDictionary(name);
                tmp.Close();
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        protected override void Close()
        {
            // Child groups and both child maps are closed before the native group id.
            foreach (var itm in this.groups.Values)
            {
                itm.Close();
            }
            this.groups = null;

            var attrs = this.attributes;
            if (attrs != null)
            {
                attrs.Close();
                this.attributes = null;
            }
            var ds = this.datasets;
            if (ds != null)
            {
                ds.Close();
                this.datasets = null;
            }
            long id = this.Id;
            // A zero or negative id means there is no open native group; by this point the
            // children are already closed.
            if (id <= 0)
                throw new System.InvalidOperationException("Id must be valid");
            ctx.CheckClose(NativeMethods.H5Gclose(id));
            var context = this.ctx;
            // The object count and Id are updated before ThrowCloseException, so both change even
            // when that call throws.
            context.TotalObjects = context.TotalObjects - 1;
            this.Id = 0;
            ctx.ThrowCloseException();

            GC.KeepAlive(this);
        }


        protected InternalGroup(Stack<UniqueObjectId> groupStack, InternalGroup parent, long id, UniqueObjectId uid, int nlink)
            : base(parent.ctx, nlink, uid)
        {
            this.Id = id;
            this.Uid = uid;
            this.groups = new InternalGroupDictionary(this.ctx, this);
            // Attributes start as null here; the Attributes property lists them from the file on
            // first use.
            this.attributes = null;
            this.datasets = new InternalDatasetDictionary(this.ctx, this);
            if (groupStack != null)
            {
                this.EnumContents(groupStack);
            }
        }

        /// <summary>
        /// Depth-first walk in which the stack holds only the ids on the current path. Example: A
        /// holds B and B links back to A, so the path is A, B and meeting A again throws. A group
        /// reached by two separate paths is not a cycle, because it is popped in between.
        /// </summary>
        void CheckForCycles(Stack<UniqueObjectId> groupStack, InternalGroup ig)
        {
            if (groupStack.Contains(ig.Uid))
                throw new HDF5NotSupportedError("Hardlinks with cycles are not supported");
            groupStack.Push(ig.Uid);
            foreach (var itm in ig.groups.Values)
            {
                CheckForCycles(groupStack, itm.group);
            }
            // An exception skips this pop, leaving the caller's stack holding the path where the
            // walk stopped.
            groupStack.Pop();
            GC.KeepAlive(this);
        }
    }
}
