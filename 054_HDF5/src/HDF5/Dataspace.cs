using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace HDF5 {

	/// <summary>
	/// A container for the extents of multi-dimensional data arrays.
	/// </summary>
	public class Dataspace {

		//*********************************
		// Constructed Dataspace Definitons
		//*********************************

		const UInt64 Unlimited_ = 0xFFFFFFFFFFFFFFFFL;

		/// <summary>
		/// Constant used as a special value to specify an unlimited dimension size. This can be used with the
		/// constructors that take a max dimension array.
		/// </summary>
		public const UInt64 Unlimited = Unlimited_;

		// DataspaceDescription Fields
		internal UInt64[] dimension;
		/// <summary>
		/// Read-only views wrap the same arrays as the fields, so they always reflect the current
		/// contents and need no rebuilding unless the field itself is replaced.
		/// </summary>
		internal ReadOnlyCollection<UInt64> dimension_ro;
		internal UInt64[] maxDimension;
		internal ReadOnlyCollection<UInt64> maxDimension_ro;

		/// <summary>
		/// Built with the private constructor, so every field is null; Rank then reports 0 and
		/// IsScalar reports true.
		/// </summary>
		static Dataspace scalarDataspace = new Dataspace();

		// Used for Extensible dataspaces
		internal Dataspace(Dataspace oldDataspace, UInt64[] extendedDimension) {
			// The extended array is stored as given, without a copy and without checking it
			// against the maximum sizes; callers must pass a fresh array that already fits the
			// limits.
			dimension = extendedDimension;
			dimension_ro = Array.AsReadOnly(extendedDimension);
			// The maximum array and its read-only view are shared with the old instance rather
			// than copied.
			maxDimension = oldDataspace.maxDimension;
			maxDimension_ro = oldDataspace.maxDimension_ro;
		} // Used for Extensible dataspaces

		/// <summary>
		/// When usePassedArrays is true the caller hands over ownership of both arrays and must not
		/// change them later, because Init stores them directly.
		/// </summary>
		internal Dataspace(UInt64[] dimension, UInt64[] maxDimension, bool usePassedArrays) {
			if(usePassedArrays) {
				Init(dimension, maxDimension);
			}
			else {
				Init((UInt64[])dimension.Clone(), (UInt64[])maxDimension.Clone());
			}
			GC.KeepAlive(this);
		} // private UniDim

		public Dataspace(System.Array data) {
			if(data == null)
				throw new ArgumentNullException("data");

			UInt64[] dims = new UInt64[data.Rank];
			for(int i = 0; i < dims.Length; i++) {
				// Size is upper bound minus lower bound plus one, so non-zero-based arrays work:
				// bounds 2..5 give 5 + (1 - 2) = 4.
				int ld1 = 1 - data.GetLowerBound(i);
				UInt64 ld2 = (UInt64)(data.GetUpperBound(i) + ld1);
				dims[i] = ld2;
			}
			// Without a separate maximum, the current sizes are also the limits, so the resulting
			// dataspace cannot be extended.
			Init(dims, (UInt64[])dims.Clone());
			GC.KeepAlive(this);
		} // UniDim

		public Dataspace(UInt64 dimension)
			: this(new UInt64[] { dimension }, new UInt64[] { dimension }) {
		}  // unidim

		public Dataspace(UInt64 dimension, UInt64 maxDimension)
			: this(new UInt64[] { dimension }, new UInt64[] { maxDimension }) {
		} // unidim

		/// <summary>
		/// Initializes a new instance of the <see cref="HDF5.Dataspace"/> class.
		/// </summary>
		/// <param name='dimension'>
		/// array of dimension sizes
		/// </param>
		public Dataspace(UInt64[] dimension) {
			// Both arrays are copied so that later changes to the caller's array cannot alter this
			// instance; a null argument fails in Clone before Init can check it.
			Init((UInt64[])(dimension.Clone()), (UInt64[])(dimension.Clone()));
			GC.KeepAlive(this);
		} // UniDim

		public Dataspace(UInt64[] dimension, UInt64[] maxDimension) {
			Init((UInt64[])(dimension.Clone()), (UInt64[])(maxDimension.Clone()));
			GC.KeepAlive(this);
		} // MultiDim

		Dataspace() {
			maxDimension = null;
			dimension = null;
			maxDimension_ro = null;
			dimension_ro = null;
		} // Dataspace

		void Init(UInt64[] dimension, UInt64[] maxDimension) {
			if(dimension == null)
				throw new ArgumentNullException("dimension");
			if(maxDimension == null)
				throw new ArgumentNullException("maxDimension");

			Int32 rank = dimension.Length;
			// A rank of zero is refused here; the scalar case exists only through the shared
			// Scalar instance.
			if(rank < 1)
				throw new RankException("Rank of Dataspace must be >= 1");
			if(rank > 32)
				throw new RankException("Rank of Dataspace must be <= MAX_DIMENSIONS");
			if(maxDimension.Length != rank)
				throw new RankException("maxDimension must have the same length as dimension");

			for(Int32 i = 0; i < rank; i++) {
				UInt64 maxd1 = maxDimension[i];
				// Unlimited is UInt64.MaxValue, so it would already allow any size; the explicit
				// test makes that intent plain.
				if((maxd1 != Dataspace.Unlimited) &&
				   (dimension[i] > maxd1)) {
					// In the message, {1} is the offending size and {0} its index, e.g. "7 is not
					// valid for dimension[2]".
					throw new ArgumentOutOfRangeException("dimension", String.Format("{1} is not valid for dimension[{0}]", i, dimension[i]));
				}
			}

			this.dimension = dimension;
			this.maxDimension = maxDimension;
			dimension_ro = Array.AsReadOnly(dimension);
			maxDimension_ro = Array.AsReadOnly(maxDimension);

			GC.KeepAlive(this);
		} // InternalInit

		/// <summary>
		/// A special case dataspace which can be used for attributes containing a
		/// single value, also known as a "rank-0 dataspace".
		/// </summary>
		/// <remarks>The returned instance is shared. Changes made to it may affect other users of the instance.
		/// </remarks>
		/// <value>A scalar dataspace</value>
		public static Dataspace Scalar
		{
			// Always the same shared instance, so reference comparison against it is reliable.
			get {
				return scalarDataspace;
			} // get
		} // Scalar

		/// <summary>
		/// Gets a value indicating whether this <see cref="Dataspace"/>
		/// is a scalar dataspace
		/// </summary>
		/// <value>
		/// <see langword="true"/> if is scalar; otherwise, <see langword="false"/>.
		/// </value>
		public virtual bool IsScalar
		{
			get {
				UInt64[] dim = dimension;
				// The empty-array case cannot come from Init, which rejects rank 0, so in practice
				// only the null fields of the scalar instance match.
				return (dim == null) || (dim.Length == 0);
			} // get
		} // IsScalar

		/// <summary>
		/// Gets a value indicating whether this <see cref="Dataspace"/>
		/// is an unlimited dataspace.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if IsUnlimited; otherwise, <see langword="false"/>.
		/// </value>
		public virtual bool IsUnlimited
		{
			get {
				UInt64[] maxDim = maxDimension;
				if(maxDim != null) {
					foreach(UInt64 dim in maxDim) {
						if(dim == Dataspace.Unlimited)
							return true;
					} // foreach
				}
				return false;

			} // get
		} // IsUnlimited

		/// <summary>
		/// Number of dimensions in the associated dataset.
		/// </summary>
		/// <value>The rank.</value>
		public virtual int Rank
		{
			get {
				UInt64[] dim = dimension;
				return (dim == null) ? 0 : dim.Length;
			} // get
		} // Rank

		/// <summary>
		/// Gets an array describing the size of each dimension of the associated dataset.
		/// </summary>
		/// <value>The dimension.</value>
		public virtual ReadOnlyCollection<UInt64> Dimension {
			get {
				return dimension_ro;
			}
		} // Dimension

		/// <summary>
		/// Gets an array describing the maximum size of each array dimension of the associated dataset.
		/// </summary>
		/// <value>The max dimension.</value>
		public virtual ReadOnlyCollection<UInt64> MaxDimension {
			get {
				return maxDimension_ro;
			} // get
		} // MaxDimension
	} // Dataspace

} // HDF5
