using System;

namespace Solrilor.Graph.DataDependency
{
	/// <summary>
	///    This class contains all informations about an ValueChanging or a ValueChanged event.
	/// </summary>
	/// <remarks>
	///    The ValueHolder uses this event to communicate with the subscribers. 
	///    Additionally an object can be filled by the source of the event.
	/// </remarks>
	/// <typeparam name="T">Any value type like <see cref="int"/> or <see cref="double"/>.</typeparam>
	public class HolderEventArgs<T> : EventArgs
	{
      private AbstractValueHolder<T> _valueHolder;
      private T _changeValue;
      private bool _cancel;

      /// <summary>
      ///    Constructor.
      /// </summary>
      public HolderEventArgs()
      {

      }

      /// <summary>
      ///    Constructor.
      /// </summary>
      /// <param name="holder">
      ///    The holder object that should be changed.
      /// </param>
      /// <param name="changeValue">
      ///    The new value of the holder object.
      /// </param>
      public HolderEventArgs(AbstractValueHolder<T> holder, T changeValue)
      {
         // These arguments are created only by the Value setter, one instance per assignment.
         this.ValueHolder = holder;
         this.ChangeValue = changeValue;
      }

      /// <summary>
      ///    Gets the holder that should be change.
      /// </summary>
      public AbstractValueHolder<T> ValueHolder
      {
          get { return this._valueHolder; }
          private set { this._valueHolder = value; }
      }

      /// <summary>
      ///    Gets or sets if the change process should be canceled.
      /// </summary>
      public bool Cancel
      {
          get { return this._cancel; }
          set { this._cancel = value; }
      }

      /// <summary>
      ///    Gets or sets the new value of the holder.
      /// </summary>
      public T ChangeValue
      {
          // Writable so Changing handlers can substitute the value to be stored.
          get { return this._changeValue; }
          set { this._changeValue = value; }
      }

      /// <summary>
      ///    Constant that holds an empty HolderEventArgs instance.
      /// </summary>
      public static readonly HolderEventArgs<T> Empty = new HolderEventArgs<T>();
	}
}
