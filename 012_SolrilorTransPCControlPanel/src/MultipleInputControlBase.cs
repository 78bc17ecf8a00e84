/*
 * A Windows Forms base control that reads and writes one setting across a group of hardware inputs
 * and marker inputs at once. Assigning Inputs or MarkerInputs takes the system from the first
 * element and passes both lists to the overridable SetNewInputs. Its body is empty here, so the
 * fields change only where a derived class assigns them. The getters, such as
 * GetAllInputsParameter, fold each input's value into one common value, or null when the inputs
 * disagree. The setters, such as SetAllInputsParameter, push one value to every input and route
 * hardware exceptions through TpcExceptionOccurred, then call UpdateControls and raise
 * ChangedByUser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.ControlPanel
{
    /// <summary>
    /// Base class for multiple input control.
    /// </summary>
    public class MultipleInputControlBase : UserControl
    {
        /// <summary>
        /// Transpc system
        /// </summary>
        /// <remarks>If system changes, (re)set inputs</remarks>
        protected TransPCSystem system = null;
        /// <summary>
        /// Attached inputs
        /// </summary>
        /// <remarks>Don't set inputs, set Inputs</remarks>
        protected IList<Input> inputs = null;
        /// <summary>
        /// Attached marker inputs
        /// </summary>
        /// <remarks>Don't set markerInputs, set MarkerInputs</remarks>
        protected List<MarkerInput> markerInputs = null;

        /// <summary>
        /// Gets/sets attached inputs
        /// </summary>
        public IList<Input> Inputs
        {
            get
            {
                return inputs;
            }
            set
            {
                // Compared by reference: assigning the same list instance again does nothing, even
                // if its contents were changed in place.
                if (value != inputs)
                {
                    TransPCSystem s = null;
                    // The system comes from the first input only; a null or empty list passes a
                    // null system.
                    if ((value != null) && (value.Count != 0))
                        s = value[0].TransPCSystem;
                    // Passes the current marker list along, so replacing the inputs hands
                    // SetNewInputs the full selection in one call.
                    SetNewInputs(s, value, MarkerInputs);
                }
            }
        }

        /// <summary>
        /// Gets/sets attached marker inputs
        /// </summary>
        public List<MarkerInput> MarkerInputs
        {
            get
            {
                return markerInputs;
            }
            set
            {
                if (value != markerInputs)
                {
                    TransPCSystem s = null;
                    // Marker inputs reach their system through the underlying Input, not directly.
                    if((value != null) && (value.Count != 0))
                        s = value[0].Input.TransPCSystem;
                    // Passes the current input list along, so replacing the markers does not drop
                    // the plain inputs.
                    SetNewInputs(s, Inputs, value);
                }
            }
        }

        /// <summary>
        /// True if there are successfully attached (at least one) inputs and all inputs are ready
        /// </summary>
        protected bool AllInputsAndDevicesOk
        {
            get
            {
                // Starts as true when either list has at least one element; any device found not
                // Ok below returns false first. When both lists are empty or null, the result is
                // false even though no device was checked.
                bool s = 
                    ((inputs != null) && (inputs.Count != 0)) ||
                    ((markerInputs != null) && (markerInputs.Count != 0));

                // A single device that is not in the Ok state fails the whole check at once.
                if (inputs != null)
                {
                    foreach (Input i in inputs)
                    {
                        //Not ready
                        if (i.Device.Status.DeviceCurrentState != DeviceCurrentState.Ok)
                            return false;
                    }
                }

                // A marker's readiness is judged by the device of its underlying Input.
                if (markerInputs != null)
                {
                    foreach (MarkerInput mi in markerInputs)
                    {
                        //Not ready
                        if (mi.Input.Device.Status.DeviceCurrentState != DeviceCurrentState.Ok)
                            return false;
                    }
                }

                return s;
            }
        }

        /// <summary>
        /// True if there are successfully attached (at least one) markers and devices of inputs and markers are ready
        /// </summary>
        protected bool AllMarkerAndDevicesOk
        {
            get
            {
                // Unlike AllInputsAndDevicesOk, plain inputs alone are not enough here: at least
                // one marker is required. The devices of plain inputs are still checked, though,
                // and can turn the result false.
                bool s =
                    ((markerInputs != null) && (markerInputs.Count != 0));

                if (inputs != null)
                {
                    foreach (Input i in inputs)
                    {
                        //Not ready
                        if (i.Device.Status.DeviceCurrentState != DeviceCurrentState.Ok)
                            return false;
                    }
                }

                if (markerInputs != null)
                {
                    foreach (MarkerInput mi in markerInputs)
                    {
                        //Not ready
                        if (mi.Input.Device.Status.DeviceCurrentState != DeviceCurrentState.Ok)
                            return false;
                    }
                }

                return s;
            }
        }

        /// <summary>
        /// True if there are selected markers
        /// </summary>
        protected bool HasMarkersSelected
        {
            get
            {
                // Reads through the MarkerInputs property, which returns the markerInputs field
                // unchanged.
                return (MarkerInputs != null) && (MarkerInputs.Count > 0);
            }
        }

        /// <summary>
        /// Numbers of all clusters of attached inputs. Numbers appear only once.
        /// </summary>
        public int[] SelectedClusterNumbers
        {
            get
            {
                // Throws when Inputs is null, because the static helper iterates the list directly
                // without a null check.
                return GetSelectedClusterNumbers(this.Inputs);
            }
        }

        /// <summary>
        /// Numbers of all clusters of given inputs. Numbers appear only once.
        /// </summary>
        public static int[] GetSelectedClusterNumbers(IList<Input> inputs)
        {
            // Collects distinct cluster numbers in order of first appearance. For boards in
            // clusters 2, 1, 2 the result is {2, 1}. An empty list gives an empty array.
            List<int> s = new List<int>();
            foreach (Input i in inputs)
            {
                int cl = i.Board.ClusterNumber;

                if (!s.Contains(cl))
                    s.Add(cl);
            }
            return s.ToArray();
        }

        /// <summary>
        /// Occurs when TransPC (hardware) exception is thrown and it's not handled by eventHandler.
        /// </summary>
        public event EventHandler<TpcExceptionEventArgs> TpcExceptionOccurred = null;

        #region private

        /// <summary>
        /// Receives the derived system, the list that changed and the other list as it currently
        /// stands.
        /// </summary>
        protected virtual void SetNewInputs(TransPCSystem newSystem, IList<Input> newInputs, List<MarkerInput> newMarkerInputs)
        {
            
        }

        /// <summary>
        /// Fires ChangedByUser event
        /// </summary>
        public void FireChangedByUser()
        {
            // Raises ChangedByUser with empty arguments; nothing happens when no handler is
            // attached.
            if (ChangedByUser != null)
                ChangedByUser.Invoke(this, EventArgs.Empty);
        }


        protected delegate T GetParameterDelegate<T>(Input input);
        /// <summary>
        /// Returns the value getParam yields for every input when they all agree. It returns null
        /// when the values differ, when there are no inputs, or when any read throws
        /// TransPCException. For values 5, 5, 5 the result is 5; for 5, 7, 5 the loop stops at the
        /// 7 and returns null.
        /// </summary>
        protected T? GetAllInputsParameter<T>(GetParameterDelegate<T> getParam) where T : struct
        {
            if ((inputs == null) || (inputs.Count == 0))
                return null;

            try
            {
                // Null means no value has been read yet; from the first input on, it holds a value
                // until a mismatch clears it.
                T? aggregate = null;

                foreach (Input i in inputs)
                {
                    T pValue = getParam(i);

                    if (aggregate.HasValue)
                    {
                        if (!pValue.Equals(aggregate.Value))
                        {
                            aggregate = null;
                            // One mismatch decides the result, so the remaining inputs are not
                            // read.
                            break;
                        }
                    }
                    else
                        aggregate = pValue;
                }
                return aggregate;
            }
            catch (TransPCException)
            {
                // A hardware failure on any input makes the common value unknown; exceptions of
                // other types propagate to the caller.
                return null;
            }
        }

        protected delegate T GetMarkerParameterDelegate<T>(MarkerInput markerInput);
        /// <summary>
        /// Same folding as GetAllInputsParameter, applied to marker inputs through the MarkerInputs
        /// property. An empty marker list, a mismatch or a TransPCException all give null.
        /// </summary>
        protected T? GetAllMarkerInputParameters<T>(GetMarkerParameterDelegate<T> getParam) where T : struct
        {
            if ((MarkerInputs == null) || (MarkerInputs.Count == 0))
                return null;

            try
            {
                T? aggregate = null;

                foreach (MarkerInput mInput in MarkerInputs)
                {
                    T pValue = getParam(mInput);

                    if (aggregate.HasValue)
                    {
                        if (!pValue.Equals(aggregate.Value))
                        {
                            aggregate = null;
                            break;
                        }
                    }
                    else
                        aggregate = pValue;
                }
                return aggregate;
            }
            catch (TransPCException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reference-type form of GetAllInputsParameter. Equals decides agreement, so two distinct
        /// objects that compare equal count as one value.
        /// </summary>
        protected T GetAllInputsParameterC<T>(GetParameterDelegate<T> getParam) where T : class
        {
            if ((inputs == null) || (inputs.Count == 0))
                return null;

            try
            {
                T aggregate = null;

                foreach (Input i in inputs)
                {
                    T pValue = getParam(i);

                    // A null from getParam leaves aggregate unset, and the next value then becomes
                    // the one compared against. For null, A, A the result is A.
                    if (aggregate != null)
                    {
                        if (!pValue.Equals(aggregate))
                        {
                            aggregate = null;
                            break;
                        }
                    }
                    else
                        aggregate = pValue;
                }
                return aggregate;
            }
            catch (TransPCException)
            {
                return null;
            }
        }

        /// <summary>
        /// Occurs when reference to input changes
        /// </summary>
        public event EventHandler ChangedByUser = null;


        /// <summary>
        /// setParam applies newValue to one input and returns the value that input ended up with.
        /// The writers compare that value with the requested one.
        /// </summary>
        protected delegate T SetParameterDelegate<T>(Input input, T newValue);
        /// <summary>
        /// Writes newValue to every eligible input, then stores in currentValue the value the first
        /// eligible input reports, or null when none does. An input is skipped while its system is
        /// recording, unless its board's time base mode is UseClockGen. With a null or empty input
        /// list the method returns at once, leaving currentValue unchanged and raising no events.
        /// </summary>
        protected void SetAllInputsParameter<T>(ref T? currentValue, T newValue, SetParameterDelegate<T> setParam) where T : struct
        {
            if ((inputs == null) || (inputs.Count == 0))
                return;

            bool dataChanged = false;
            bool change = false;

            T? aggregate = null;
            foreach (Input i in inputs)
            {
                try
                {
                    // Skipped inputs neither receive the value nor count toward the result or the
                    // data-changed check.
                    if ((i.Board.TimeBaseSettings.TimeBaseMode != Solrilor.TpcAccess.Enumerations.TimeBaseMode.UseClockGen) && 
                        i.Board.TransPCSystem.Status.IsRecordingActive)
                        continue;

                    T ownValue = setParam(i, newValue);


                    // An input that keeps a different value, such as 50 after a request of 100,
                    // marks the data as changed, so UpdateControls runs at the end.
                    if (!newValue.Equals(ownValue))
                        dataChanged = true;

                    if (aggregate.HasValue && (!ownValue.Equals(aggregate.Value)))
                        change = true;
                }
                catch (TransPCException ex)
                {
                    TpcExceptionEventArgs tex = new TpcExceptionEventArgs(ex);
                    // Subscribers to TpcExceptionOccurred decide what happens. If one sets
                    // Handled, the failure is traced as a warning and the loop moves on to the
                    // next input. Otherwise it is traced as an error and rethrown, so later inputs
                    // are not written and neither UpdateControls nor ChangedByUser runs.
                    if (TpcExceptionOccurred != null)
                        TpcExceptionOccurred.Invoke(this, tex);

                    if (tex.Handled)
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Warning,
                            ResTpcControls.ErrorSettingProperty, ex);
                    }
                    else
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Error,
                            ResTpcControls.ErrorSettingProperty, ex);

                        throw;
                    }
                }
            }

            // Second pass: calls setParam again on the first input that is neither skipped nor
            // failing, keeps its returned value as the result and stops. That input receives the
            // value twice, so setParam must tolerate a repeated call.
            foreach (Input i in inputs)
            {
                try
                {
                    if (i.Board.TimeBaseSettings.TimeBaseMode != Solrilor.TpcAccess.Enumerations.TimeBaseMode.UseClockGen &&
                        i.Board.TransPCSystem.Status.IsRecordingActive)
                        continue;

                    T ownValue = setParam(i, newValue);
                    if (!newValue.Equals(ownValue))
                        dataChanged = true;

                    if (aggregate.HasValue && (!ownValue.Equals(aggregate.Value)))
                        change = true;

                    aggregate = ownValue;
                    break;
                }
                catch (TransPCException ex)
                {
                    // A handled failure here moves on to the next eligible input, which then
                    // supplies the result instead.
                    TpcExceptionEventArgs tex = new TpcExceptionEventArgs(ex);
                    if (TpcExceptionOccurred != null)
                        TpcExceptionOccurred.Invoke(this, tex);

                    if (tex.Handled)
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Warning,
                            ResTpcControls.ErrorSettingProperty, ex);
                    }
                    else
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Error,
                            ResTpcControls.ErrorSettingProperty, ex);

                        throw;
                    }
                }
            }

            if (change)
                aggregate = null;

            // Null when every input was skipped or failed with a handled exception in the second
            // pass. If the first eligible input clamps a request of 100 to 50, currentValue
            // becomes 50.
            currentValue = aggregate;

            // The overridable UpdateControls runs only when some input kept a value other than the
            // one requested, and it runs before ChangedByUser is raised.
            if (dataChanged)
                UpdateControls();

            // Raised after every write that completes, whether or not any input changed the value.
            if (ChangedByUser != null)
                ChangedByUser.Invoke(this, EventArgs.Empty);

        }

        /// <summary>
        /// Reference-type form of SetAllInputsParameter. It does not skip inputs whose system is
        /// recording, and it uses null as the result when the second pass finds no input that
        /// succeeds.
        /// </summary>
        protected void SetAllInputsParameterC<T>(ref T currentValue, T newValue, SetParameterDelegate<T> setParam)
            where T : class
        {
            if ((inputs == null) || (inputs.Count == 0))
                return;

            bool dataChanged = false;
            bool change = false;

            T aggregate = default(T);
            foreach (Input i in inputs)
            {
                try
                {
                    T ownValue = setParam(i, newValue);

                    // newValue must not be null, because Equals is called on it for each input.
                    if (!newValue.Equals(ownValue))
                        dataChanged = true;

                    if ((aggregate != null) && (!aggregate.Equals(ownValue)))
                        change = true;
                }
                catch (TransPCException ex)
                {
                    // Same exception routing as the value-type setter: a handled failure is traced
                    // as a warning and skipped, and an unhandled one is traced as an error and
                    // rethrown.
                    TpcExceptionEventArgs tex = new TpcExceptionEventArgs(ex);
                    if (TpcExceptionOccurred != null)
                        TpcExceptionOccurred.Invoke(this, tex);

                    if (tex.Handled)
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Warning,
                            ResTpcControls.ErrorSettingProperty, ex);
                    }
                    else
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Error,
                            ResTpcControls.ErrorSettingProperty, ex);

                        throw;
                    }

                }
            }

            foreach (Input i in inputs)
            {
                try
                {
                    // As in the value-type form, the first input that does not fail is written a
                    // second time and supplies the result.
                    T ownValue = setParam(i, newValue);
                    if (!newValue.Equals(ownValue))
                        dataChanged = true;

                    if ((aggregate != null) && (!aggregate.Equals(ownValue)))
                        change = true;

                    aggregate = ownValue;
                    break;
                }
                catch (TransPCException ex)
                {
                    TpcExceptionEventArgs tex = new TpcExceptionEventArgs(ex);
                    if (TpcExceptionOccurred != null)
                        TpcExceptionOccurred.Invoke(this, tex);

                    if (tex.Handled)
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Warning,
                            ResTpcControls.ErrorSettingProperty, ex);
                    }
                    else
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Error,
                            ResTpcControls.ErrorSettingProperty, ex);

                        throw;
                    }
                }
            }

            if (change)
                aggregate = default(T);

            // Holds the value returned by the first successful input in the second pass.
            currentValue = aggregate;

            if (dataChanged)
                UpdateControls();

            if (ChangedByUser != null)
                ChangedByUser.Invoke(this, EventArgs.Empty);
        }

        protected delegate T SetMarkerParameterDelegate<T>(MarkerInput markerInput, T newValue);
        /// <summary>
        /// Marker form of SetAllInputsParameter. setParam receives each MarkerInput, while the
        /// recording check uses the board of the marker's underlying Input. An empty or null marker
        /// list returns without touching currentValue.
        /// </summary>
        protected void SetAllMarkerInputParameters<T>(ref T? currentValue, T newValue, SetMarkerParameterDelegate<T> setParam) where T : struct
        {
            if ((MarkerInputs == null) || (MarkerInputs.Count == 0))
                return;

            bool dataChanged = false;
            bool change = false;

            T? aggregate = null;
            foreach (MarkerInput mi in MarkerInputs)
            {
                try
                {
                    Input i = mi.Input;
                    // Markers on a recording system are skipped unless their board uses
                    // UseClockGen mode, matching the rule for plain inputs.
                    if ((i.Board.TimeBaseSettings.TimeBaseMode != Solrilor.TpcAccess.Enumerations.TimeBaseMode.UseClockGen) && 
                        i.Board.TransPCSystem.Status.IsRecordingActive)
                        continue;

                    T ownValue = setParam(mi, newValue);


                    if (!newValue.Equals(ownValue))
                        dataChanged = true;

                    if (aggregate.HasValue && (!ownValue.Equals(aggregate.Value)))
                        change = true;
                }
                catch (TransPCException ex)
                {
                    TpcExceptionEventArgs tex = new TpcExceptionEventArgs(ex);
                    if (TpcExceptionOccurred != null)
                        TpcExceptionOccurred.Invoke(this, tex);

                    if (tex.Handled)
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Warning,
                            ResTpcControls.ErrorSettingProperty, ex);
                    }
                    else
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Error,
                            ResTpcControls.ErrorSettingProperty, ex);

                        throw;
                    }
                }
            }

            // Second pass: the first marker that is neither skipped nor failing is written again,
            // and its returned value becomes the result.
            foreach (MarkerInput mi in MarkerInputs)
            {
                try
                {
                    Input i = mi.Input;
                    if (i.Board.TimeBaseSettings.TimeBaseMode != Solrilor.TpcAccess.Enumerations.TimeBaseMode.UseClockGen && 
                        i.Board.TransPCSystem.Status.IsRecordingActive)
                        continue;

                    T ownValue = setParam(mi, newValue);
                    if (!newValue.Equals(ownValue))
                        dataChanged = true;

                    if (aggregate.HasValue && (!ownValue.Equals(aggregate.Value)))
                        change = true;

                    aggregate = ownValue;
                    break;
                }
                catch (TransPCException ex)
                {
                    TpcExceptionEventArgs tex = new TpcExceptionEventArgs(ex);
                    if (TpcExceptionOccurred != null)
                        TpcExceptionOccurred.Invoke(this, tex);

                    if (tex.Handled)
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Warning,
                            ResTpcControls.ErrorSettingProperty, ex);
                    }
                    else
                    {
                        TpcControlsTracer.Tracer.TraceException(
                            System.Diagnostics.TraceEventType.Error,
                            ResTpcControls.ErrorSettingProperty, ex);

                        throw;
                    }
                }
            }

            if (change)
                aggregate = null;

            // Null when every marker was skipped or failed with a handled exception in the second
            // pass.
            currentValue = aggregate;

            if (dataChanged)
                UpdateControls();

            if (ChangedByUser != null)
                ChangedByUser.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Used by TpcTryBlock in place of the TpcExceptionOccurred event; it marks every exception
        /// it receives as handled.
        /// </summary>
        private void TpcExceptionHandler(object sender, TpcExceptionEventArgs e)
        {
            e.Handled = true;
        }


        protected delegate void TpcTryBlockDelegate();
        /// <summary>
        /// Handles TransPC exceptions with return value
        /// </summary>
        /// <returns>
        /// True if no exception occured, false otherwise
        /// </returns>
        /// <param name="code">Code to invoke</param>
        protected bool TpcTryBlock(TpcTryBlockDelegate code)
        {
            // Runs the code and returns true when it completes. A TransPCException goes to
            // TpcExceptionHandler, which marks it handled, so the exception is traced as a warning
            // and the call returns false. Exceptions of other types propagate, and
            // TpcExceptionOccurred subscribers are not notified here.
            try
            {
                code();
                return true;
            }
            catch (TransPCException ex)
            {
                TpcExceptionEventArgs tex = new TpcExceptionEventArgs(ex);
                TpcExceptionHandler(this, tex);
                if (tex.Handled)
                {
                    TpcControlsTracer.Tracer.TraceException(
                        System.Diagnostics.TraceEventType.Warning,
                        ResTpcControls.ErrorSettingProperty, ex);
                    return false;
                }
                else
                {
                    TpcControlsTracer.Tracer.TraceException(
                        System.Diagnostics.TraceEventType.Error,
                        ResTpcControls.ErrorSettingProperty, ex);

                    throw;
                }
            }
        }

        /// <summary>
        /// Updates controls.
        /// </summary>
        protected virtual void UpdateControls()
        {

        }
        #endregion
    }
}
