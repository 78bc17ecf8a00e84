using System;
using System.Linq;

namespace Solrilor.Graph.DataDependency
{
	/// <summary>
	///    Basic abstract class that each value holder is derived from.
	/// </summary>
   /// <typeparam name="T">Any value type like <see cref="int"/> or <see cref="double"/>.</typeparam>
	/// <remarks>
	///    This class provides several properties and methods that are general needed for
	///    the value holder processing logic in the framework. If an implementation of the value
	///    holder is inherited, primarily a eventhandling <see cref="EventEnabled"/>
	///    is one of the most importants followers of this class.
	/// </remarks>
   /// <seealso cref="ValueHolder&lt;T&gt;"/>
   public abstract class AbstractValueHolder<T>
   {
      private T _value;
      private bool _eventEnabled = true;


      /// <summary>
      ///    Creates a new instance of this class.
      /// </summary>
      public AbstractValueHolder()
      {
         // Events are enabled by default.
         this.EventEnabled = true;
      }

      /// <summary>
      ///    Creates a new instance of this class.
      /// </summary>
      /// <param name="value">
      ///    The initial value of the value holder.
      /// </param>
      protected AbstractValueHolder(T value) :
         this()
      {
         this._value = value;
      }


      /// <summary>
      ///    This event is raised by the value holder change action is performed.
      /// </summary>
      public event EventHandler<HolderEventArgs<T>> ChangedEvent;
      /// <summary>
      ///    This event is raised by the value holder just before change action is performed.
      /// </summary>
      public event EventHandler<HolderEventArgs<T>> ChangingEvent;

      /// <summary>
      ///    Invokes the subscribed eventhandler for the <see cref="ChangingEvent"/> event.
      /// </summary>
      /// <param name="args">
      ///    The HolderEventArgs that contains the event data.
      /// </param>	
      public void RaiseChangingEvent(HolderEventArgs<T> args)
      {
         if (ChangingEvent != null)
            ChangingEvent(this, args);
      }


      /// <summary>
      ///    Invokes the subscribed eventhandler for the <see cref="ChangedEvent"/> event.
      /// </summary>
      /// <param name="args">
      ///    The HolderEventArgs that contains the event data.
      /// </param>
      public void RaiseChangedEvent(HolderEventArgs<T> args)
      {
         if (ChangedEvent != null)
            ChangedEvent(this, args);
      }


      /// <summary>
      ///    Gets or sets the value of the value holder.
      /// </summary>
      /// <remarks>
      ///    Use the <see cref="EventEnabled"/> to decide if the value holder
      ///    should fire the ValueChanged or ValueChanging event.
      /// </remarks>
      public virtual T Value
      {
         get { return this._value; }
         set
         {
            // Handlers may change ChangeValue, and the value stored is the one left in the
            // arguments, not the one passed in.
            HolderEventArgs<T> args = new HolderEventArgs<T>(this, value);

            if (this.EventEnabled)
            {
               this.RaiseChangingEvent(args);
               // A cancelled change stores nothing and raises no Changed event.
               if (args.Cancel == true)
               {
                  return;
               }
            }

            // With events disabled, the value is stored directly and no handler can cancel it.
            this._value = args.ChangeValue;

            if (this.EventEnabled)
            {
               this.RaiseChangedEvent(args);
            }
         }
      }

      /// <summary>
      ///    Gets or sets if the value holder fires the ValuedChanged events on a value change operation.
      /// </summary>
      public bool EventEnabled
      {
         get { return this._eventEnabled; }
         set { this._eventEnabled = value; }
      }
   }
}
