using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static HDF5.Library.Native.NativeMethods;

namespace HDF5
{
    partial class InternalGroup
    {
        /// <summary>The root group of a file, with the whole tree below it.</summary>
        InternalGroup(FileContext ctx, long id, UniqueObjectId uid)
            : base(ctx, 1, uid)
        {
            this.Id = id;
            this.groups = new InternalGroupDictionary(ctx, this);
            this.datasets = new InternalDatasetDictionary(ctx, this);
            EnumContents(new Stack<UniqueObjectId>());
        }

        internal static InternalGroup OpenRoot(FileContext ctx, long file)
        {
            long id = ctx.Check(H5Gopen2(file, "/", H5P_DEFAULT));
            ctx.TotalObjects++;
            int type, rc;
            return new InternalGroup(ctx, id, ObjectInfo(ctx, id, null, out type, out rc));
        }

        /// <summary>Id, type (H5O_type_t) and link count of the object at loc (or at name in loc).</summary>
        static unsafe UniqueObjectId ObjectInfo(FileContext ctx, long loc, String name, out int type, out int rc)
        {
            byte* info = stackalloc byte[512]; // H5O_info_t: fileno, addr, type, rc, ...
            ctx.Check(name == null ? H5Oget_info2(loc, info, 1 /*H5O_INFO_BASIC*/) : H5Oget_info_by_name2(loc, name, info, 1, H5P_DEFAULT));
            type = *(int*)(info + 16);
            rc = *(int*)(info + 20);
            return new UniqueObjectId(*(ulong*)info, *(ulong*)(info + 8));
        }

        /// <summary>
        /// Opens the child groups (recursively) and lists the datasets; groupStack holds the ancestors, so a
        /// link back to one of them is refused. A group reached by a second hard link is shared.
        /// </summary>
        void EnumContents(Stack<UniqueObjectId> groupStack)
        {
            groupStack.Push(Uid);
            var names = new List<String>();
            ulong idx = 0;
            H5L_iterate_t collect = (g, name, info, data) =>
            {
                if (Marshal.ReadInt32(info) == 0 /*H5L_TYPE_HARD*/)
                    names.Add(Marshal.PtrToStringAnsi(name));
                return 0;
            };
            ctx.Check(H5Literate(Id, 0 /*H5_INDEX_NAME*/, 0 /*H5_ITER_INC*/, ref idx, collect, IntPtr.Zero));
            GC.KeepAlive(collect);
            foreach (String name in names)
            {
                int type, rc;
                UniqueObjectId uid = ObjectInfo(ctx, Id, name, out type, out rc);
                if (type == H5O_TYPE_DATASET)
                    datasets.Populate(name);
                else if (type == H5O_TYPE_GROUP)
                {
                    if (groupStack.Contains(uid))
                        throw new HDF5NotSupportedError("Hardlinks with cycles are not supported");
                    Object shared;
                    InternalGroup child;
                    if (ctx.SharedObjects.TryGetValue(uid, out shared))
                    {
                        child = (InternalGroup)shared;
                        child.AddRef();
                    }
                    else
                    {
                        long id = ctx.Check(H5Gopen2(Id, name, H5P_DEFAULT));
                        ctx.TotalObjects++;
                        child = new InternalGroup(groupStack, this, id, uid, rc);
                    }
                    groups.Populate(name, new Group(this, name, child));
                }
            }
            groupStack.Pop();
        }

        internal InternalGroup CreateChildGroup(String name)
        {
            long id = ctx.Check(H5Gcreate2(Id, name, H5P_DEFAULT, H5P_DEFAULT, H5P_DEFAULT));
            ctx.TotalObjects++;
            int type, rc;
            return new InternalGroup(null, this, id, ObjectInfo(ctx, id, null, out type, out rc), 1);
        }

        /// <summary>Adds a hard link name to target, unless target is this group or one of its ancestors.</summary>
        internal InternalGroup LinkChildGroup(String name, InternalGroup target)
        {
            var groupStack = new Stack<UniqueObjectId>();
            groupStack.Push(Uid);
            CheckForCycles(groupStack, target);
            InternalDataObject.Link(target, ".", this, name);
            target.AddLink();
            target.AddRef();
            return target;
        }

        /// <summary>The attributes, listed from the file on first use.</summary>
        internal InternalAttributeDictionary Attributes
        {
            get
            {
                if (attributes == null)
                {
                    var names = new List<String>();
                    ulong n = 0;
                    H5A_operator2_t collect = (loc, name, info, data) =>
                    {
                        names.Add(Marshal.PtrToStringAnsi(name));
                        return 0;
                    };
                    ctx.Check(H5Aiterate2(Id, 0 /*H5_INDEX_NAME*/, 0 /*H5_ITER_INC*/, ref n, collect, IntPtr.Zero));
                    GC.KeepAlive(collect);
                    var dict = new InternalAttributeDictionary(ctx, this);
                    foreach (String name in names)
                        dict.Populate(name);
                    attributes = dict;
                }
                return attributes;
            }
        }
    }
}
