using System.Linq;

namespace Solrilor.Graph.DataDependency
{
	/// <summary>
	///    Value Holder class holding 1 value of type T
	/// </summary>
	/// <remarks>
	///    All classes that should work together with the cad framework 
	///    for automatic updating must inherited from this class. The observing of the
	///    <see cref="AbstractValueHolder{T}.ChangedEvent"/> and the <see cref="AbstractValueHolder{T}.EventEnabled"/> switch are the
	///    needed members to achieve the cad framework conventions.
	/// </remarks>
	/// <typeparam name="T">Any value type like <see cref="int"/> or <see cref="double"/>.</typeparam>
   /// <seealso cref="AbstractValueHolder&lt;T&gt;"/>
	public class ValueHolder<T> : AbstractValueHolder<T>
	{
        /// <summary>
        /// Set only by the two-argument constructor; null otherwise.
        /// </summary>
        private string _identification;

		/// <summary>
		///    Constructor.
		/// </summary>
		protected ValueHolder()
		{ }

        /// <summary>
      ///    Constructor.
      /// </summary>
      /// <param name="value">
      ///    The initial value of the holder.
      /// </param>
      public ValueHolder(T value)
			:
			base(value)
		{ }

      /// <summary>
      ///    Constructor.
      /// </summary>
      /// <param name="value">
      ///    The initial value of the holder.
      /// </param>
      /// <param name="identification">
      ///    The identification of the holder.
      /// </param>
      public ValueHolder(T value, string identification)
			:
			this(value)
		{
			// Fixed after construction; there is no setter.
			this._identification = identification;
		}

		/// <summary>
		/// Gets the identification of the holder
		/// </summary>
		public string Identification
		{
			get { return this._identification; }
		}
	}
}
