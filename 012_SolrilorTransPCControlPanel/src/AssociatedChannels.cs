/*
 * Lets the user edit, per device, which inputs of that same device each input is associated with,
 * and writes the edits back when OK is pressed. SetTpcSystemAndInputs must be called exactly once,
 * before the grids get their handles: it copies every device's inputs into LogicalDevice and
 * LogicalInput objects and resolves each input's associated channels to inputs of the same device.
 * Once all three grids have handles, the device combo is filled and the initially chosen inputs
 * are selected. Selecting inputs rebuilds the not-associated and associated side lists, and Add or
 * Remove edits only the in-memory associations. OK sends the edited inputs to the devices inside
 * one BeginSet and EndSet pair.
 */
namespace Solrilor.TransPC.ControlPanel
{
    using Solrilor.TransPC.Devices.Api2;
    using Solrilor.Utils;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Dialog used to set which inputs an input is associated with.
    /// </summary>
    public partial class AssociatedChannels : Form
    {
        /// <summary>
        /// In-memory copy of one device: its Url as display name and its inputs in the order
        /// GetAllInputs returned them, or no inputs if the device was not connected.
        /// </summary>
        private class LogicalDevice
        {
            public string Name;
            public LogicalInput[] Inputs;
        }

        /// <summary>
        /// Editable copy of one device input; the dialog changes AssociatedInputs here and only
        /// writes it to the device in buttonOk_Click.
        /// </summary>
        private class LogicalInput
        {
            /// <summary>
            /// Device input this copy was built from, used for its name, board address and input
            /// index, and as the target when writing back.
            /// </summary>
            public Input TpcInput;

            /// <summary>
            /// Index in the LogicalInput array for the device.
            /// </summary>
            public int Index;

            /// <summary>
            /// Display name: the ChName attribute, or the board address followed by the 1-based
            /// input index when that attribute is null or empty.
            /// </summary>
            public string Name;
            /// <summary>
            /// Set by AddRemove on every selected input it processes; buttonOk_Click writes back
            /// only inputs with this flag set.
            /// </summary>
            public bool Changed;

            /// <summary>
            /// Inputs of the same device that this input is associated with.
            /// </summary>
            public LogicalInput[] AssociatedInputs;
        }

        /// <summary>
        /// The devices in the system.
        /// </summary>
        private LogicalDevice[] deviceList;

        /// <summary>
        /// The device to select when the form is shown.
        /// </summary>
        private int deviceToSelect;

        /// <summary>
        /// List of indices of inputs to select when the form is shown.
        /// </summary>
        private List<int> inputsToSelect;

        /// <summary>
        /// Inputs selected in the inputs grid that are not associated with any
        /// inputs selected in the channels grid.
        /// </summary>
        private List<LogicalInput> notAssociatedInputs;

        /// <summary>
        /// Inputs selected in the inputs grid that are associated with one or
        /// more inputs selected in the channels grid.
        /// </summary>
        private List<LogicalInput> associatedInputs;

        /// <summary>
        /// Per-input flags that UpdateAssociated gathers over all selected rows; one input can have
        /// both set when it is associated with one selected input but not with another.
        /// </summary>
        private struct InputState
        {
            public bool NotAssociated;
            public bool Associated;
        }

        /// <summary>
        /// If nonzero, selection changes in the inputs grid are ignored.
        /// </summary>
        private int ignoreInputsSelectionChanged;

        /// <summary>
        /// Initializes a new instance of the
        /// Solrilor.TransPC.ControlPanel.AssociatedChannels class.
        /// </summary>
        public AssociatedChannels()
        {
            InitializeComponent();

            deviceList = null;
            inputsToSelect = new List<int>();
            notAssociatedInputs = new List<LogicalInput>();
            associatedInputs = new List<LogicalInput>();
            ignoreInputsSelectionChanged = 0;

            // All three grids share one handler, which returns until every handle exists, so the
            // grids are filled once, by whichever handle is created last.
            dataGridViewInputs.HandleCreated += dataGridViewInputs_HandleCreated;
            dataGridViewNotAssociated.HandleCreated += dataGridViewInputs_HandleCreated;
            dataGridViewAssociated.HandleCreated += dataGridViewInputs_HandleCreated;
        }

        /// <summary>
        /// Sets the system to get information from.
        /// </summary>
        /// <param name="system">The system to set.</param>
        public void SetTpcSystemAndInputs(TransPCSystem system, IEnumerable<Input> selectedInputs)
        {
            if (deviceList != null)
            {
                throw new InvalidOperationException("SetTpcSystemAndInputs can only called once");
            }

            // -1 means no device holding a selected input has been found yet.
            deviceList = new LogicalDevice[system.Devices.Count];
            deviceToSelect = -1;

            for (var d = 0; d < deviceList.Length; ++d)
            {
                LogicalDevice device = new LogicalDevice();
                deviceList[d] = device;

                device.Name = system.Devices[d].Info.Url;

                IList<Input> inputList;
                // Inputs are read only from connected devices; any other device appears with an
                // empty input list.
                if (system.Devices[d].Status.DeviceCurrentState == DeviceCurrentState.Connected)
                {
                    inputList = system.Devices[d].GetAllInputs();
                }
                else
                {
                    inputList = new List<Input>();
                }

                device.Inputs = new LogicalInput[inputList.Count];

                for (var i = 0; i < device.Inputs.Length; ++i)
                {
                    bool select = false;

                    // select becomes true if any element of selectedInputs compares equal to this
                    // input with the == operator.
                    foreach (Input si in selectedInputs)
                    {
                        select = select || inputList[i] == si;
                    }

                    if (select)
                    {
                        // The first device holding a selected input becomes the device shown, and
                        // only its input indices are recorded. For example, with selected inputs
                        // on devices 1 and 2, deviceToSelect is 1 and the selection on device 2 is
                        // dropped.
                        if (deviceToSelect < 0)
                        {
                            deviceToSelect = d;
                        }

                        if (d == deviceToSelect)
                        {
                            inputsToSelect.Add(i);
                        }
                    }

                    LogicalInput input = new LogicalInput();
                    device.Inputs[i] = input;
                    input.TpcInput = inputList[i];
                    input.Index = i;
                    input.Name = input.TpcInput.GetAttribute("ChName");
                    if (string.IsNullOrEmpty(input.Name))
                    {
                        // Fallback name; for example, board address B with InputIndex 2 gives B3.
                        input.Name = $"{input.TpcInput.Board.BoardAddress}{input.TpcInput.InputIndex + 1}";
                    }

                    input.Changed = false;
                }

                // A second pass is needed because an association may point at an input later in
                // the array, which the first pass had not yet created.
                foreach (LogicalInput input in device.Inputs)
                {
                    IList<Input> associatedDeviceChannels = input.TpcInput.GetAssociatedChannels();

                    input.AssociatedInputs = new LogicalInput[associatedDeviceChannels.Count];

                    bool fail = false;
                    for (var i = 0; i < associatedDeviceChannels.Count; ++i)
                    {
                        for (var j = 0; j < device.Inputs.Length; ++j)
                        {
                            // Associated channels are matched to this device's inputs by board
                            // address and input index, not by object identity.
                            if (device.Inputs[j].TpcInput.Board.BoardAddress
                                    == associatedDeviceChannels[i].Board.BoardAddress
                                && device.Inputs[j].TpcInput.InputIndex
                                    == associatedDeviceChannels[i].InputIndex)
                            {
                                input.AssociatedInputs[i] = device.Inputs[j];
                                break;
                            }
                        }

                        // A channel that matches no input of this device, such as one on another
                        // device, leaves a null slot here.
                        if (input.AssociatedInputs[i] == null)
                        {
                            fail = true;
                        }
                    }

                    if (fail)
                    {
                        // If any channel could not be matched, the whole list is discarded rather
                        // than kept partly filled, so the input shows no associations.
                        input.AssociatedInputs = new LogicalInput[0];
                    }
                }
            }

            // With no selected inputs, the first device is shown; with no devices, deviceToSelect
            // stays -1 and the combo has nothing selected.
            if (deviceToSelect < 0 && deviceList.Length > 0)
            {
                deviceToSelect = 0;
            }

            return;
        }

        private void dataGridViewInputs_HandleCreated(object sender, EventArgs e)
        {
            if (!dataGridViewInputs.IsHandleCreated
                || !dataGridViewNotAssociated.IsHandleCreated
                || !dataGridViewAssociated.IsHandleCreated)
            {
                return;
            }

            // The grids cannot be filled without the data from SetTpcSystemAndInputs.
            if (deviceList == null)
            {
                throw new InvalidOperationException(
                    "SetTpcSystemAndInputs has not been called.");
            }

            comboBoxDevice.Items.Clear();
            foreach (LogicalDevice ld in deviceList)
            {
                comboBoxDevice.Items.Add(ld.Name);
            }

            // The rows selected below only exist once the inputs grid has been filled for this
            // device, as comboBoxDevice_SelectedIndexChanged does.
            comboBoxDevice.SelectedIndex = deviceToSelect;

            foreach (int i in inputsToSelect)
            {
                // Indices come from the device's input array; the bounds check skips any index the
                // grid has no row for.
                if (i < dataGridViewInputs.Rows.Count)
                {
                    dataGridViewInputs.Rows[i].Selected = true;
                }
            }

            return;
        }

        /// <summary>
        /// Builds the text of the second column in the inputs grid: the names of the input's
        /// associations, joined with the separator given to JoinedStrings.
        /// </summary>
        private static string GetAssociatedText(LogicalInput input)
        {
            var text = new JoinedStrings(", ");

            foreach (LogicalInput associatedInput in input.AssociatedInputs)
            {
                text.Append(associatedInput.Name);
            }

            return text.ToString();
        }

        /// <summary>
        /// Rebuilds both side lists from scratch. An input goes into not-associated if some
        /// selected row other than itself lacks it, and into associated if some selected row has
        /// it. For example, with three inputs where rows 0 and 1 are selected and only row 0 is
        /// associated with input 2: not-associated holds 0, 1 and 2, and associated holds 2.
        /// </summary>
        private void UpdateAssociated(bool updateAssociatedText)
        {
            dataGridViewNotAssociated.Rows.Clear();
            dataGridViewAssociated.Rows.Clear();
            notAssociatedInputs.Clear();
            associatedInputs.Clear();

            // While comboBoxDevice_SelectedIndexChanged refills the inputs grid, the side lists
            // are left empty instead of being built from a half-filled grid.
            if (ignoreInputsSelectionChanged != 0)
            {
                return;
            }

            // A grid row number is used as an index into this array, which relies on the grid rows
            // being added in input order by comboBoxDevice_SelectedIndexChanged.
            LogicalInput[] inputs = deviceList[comboBoxDevice.SelectedIndex].Inputs;
            var states = new InputState[inputs.Length];

            for (var row = 0; row < dataGridViewInputs.Rows.Count; ++row)
            {
                if (!dataGridViewInputs.Rows[row].Selected)
                {
                    continue;
                }

                // Only AddRemove passes true, to refresh the association text of the rows it
                // edited.
                if (updateAssociatedText)
                {
                    dataGridViewInputs.Rows[row].Cells[1].Value =
                        GetAssociatedText(inputs[row]);
                }

                bool[] isAssociated;
                isAssociated = new bool[inputs.Length];

                foreach (LogicalInput associatedInput in inputs[row].AssociatedInputs)
                {
                    isAssociated[associatedInput.Index] = true;
                    states[associatedInput.Index].Associated = true;
                }

                for (var col = 0; col < inputs.Length; ++col)
                {
                    // col != row keeps an input from ever being offered as its own association.
                    if (!isAssociated[col] && col != row)
                    {
                        states[col].NotAssociated = true;
                    }
                }
            }

            // Both lists are built in input-index order, so row i of each side grid matches
            // element i of its list; AddRemove depends on this.
            for (var i = 0; i < inputs.Length; ++i)
            {
                if (states[i].NotAssociated)
                {
                    notAssociatedInputs.Add(inputs[i]);
                    dataGridViewNotAssociated.Rows.Add(new object[] { inputs[i].Name });

                    if (dataGridViewNotAssociated.Rows.Count == 1)
                    {
                        // HACK: Something is selecting the first row in the data
                        // grids after the return from here, so work around it by
                        // trying to ensure that the first row is not selected.
                        dataGridViewNotAssociated.Rows[0].Selected = false;
                    }
                }

                if (states[i].Associated)
                {
                    associatedInputs.Add(inputs[i]);
                    dataGridViewAssociated.Rows.Add(new object[] { inputs[i].Name });

                    if (dataGridViewAssociated.Rows.Count == 1)
                    {
                        // HACK see above comment.
                        dataGridViewAssociated.Rows[0].Selected = false;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// For each selected input, copies its associations into a mask indexed by input, sets or
        /// clears the entries picked in the given side grid, and rebuilds the array from the mask.
        /// The result is therefore ordered by input index. For example, if row 0 is associated with
        /// [2] and input 1 is added, the mask becomes {1, 2} and AssociatedInputs becomes [input 1,
        /// input 2].
        /// </summary>
        private void AddRemove(
            DataGridView list,
            List<LogicalInput> listInputs,
            bool add)
        {
            bool changed = false;
            LogicalInput[] inputs = deviceList[comboBoxDevice.SelectedIndex].Inputs;

            for (var row = 0; row < dataGridViewInputs.Rows.Count; ++row)
            {
                if (!dataGridViewInputs.Rows[row].Selected)
                {
                    continue;
                }

                bool[] isAssociated;
                isAssociated = new bool[inputs.Length];

                // Counts the set entries in the mask so the new array can be sized exactly.
                int count = 0;

                foreach (LogicalInput associatedInput in inputs[row].AssociatedInputs)
                {
                    isAssociated[associatedInput.Index] = true;
                    ++count;
                }

                for (var i = 0; i < list.Rows.Count; ++i)
                {
                    if (!list.Rows[i].Selected)
                    {
                        continue;
                    }

                    // Maps a side grid row to its input through the list that UpdateAssociated
                    // filled alongside the grid.
                    var association = listInputs[i].Index;

                    // Adding skips the row's own input and entries that are already set.
                    if (association != row && add && !isAssociated[association])
                    {
                        isAssociated[association] = true;
                        changed = true;
                        ++count;
                    }

                    if (!add && isAssociated[association])
                    {
                        isAssociated[association] = false;
                        changed = true;
                        --count;
                    }
                }

                // The flag is set and the array rebuilt for every selected row, even when no entry
                // of its mask was toggled.
                inputs[row].Changed = true;
                inputs[row].AssociatedInputs = new LogicalInput[count];
                var j = 0;
                for (var i = 0; i < isAssociated.Length; ++i)
                {
                    if (isAssociated[i])
                    {
                        inputs[row].AssociatedInputs[j++] = inputs[i];
                    }
                }
            }

            // The side lists are rebuilt only if some mask entry was toggled; the rebuild clears
            // their row selections.
            if (changed)
            {
                UpdateAssociated(true);
            }

            return;
        }

        private void comboBoxDevice_SelectedIndexChanged(
            object sender,
            EventArgs e)
        {
            dataGridViewInputs.Rows.Clear();

            // When the combo has no selection, the inputs grid is left empty.
            if (comboBoxDevice.SelectedIndex < 0)
            {
                return;
            }

            LogicalInput[] inputs = deviceList[comboBoxDevice.SelectedIndex].Inputs;

            // A counter rather than a bool, so nested refills keep the suppression on until the
            // outermost one finishes.
            ++ignoreInputsSelectionChanged;
            try
            {
                foreach (LogicalInput input in inputs)
                {
                    dataGridViewInputs.Rows.Add(
                        input.Name,
                        GetAssociatedText(input));
                    // Each added row is deselected so a device starts with nothing selected, and
                    // the side lists stay empty until the user selects inputs.
                    dataGridViewInputs.Rows[dataGridViewInputs.Rows.Count - 1].Selected
                        = false;
                }
            }
            finally
            {
                --ignoreInputsSelectionChanged;
            }

            return;
        }

        private void dataGridViewInputs_SelectionChanged(object sender, EventArgs e)
        {
            // Associations are unchanged by a selection change, so the association text is not
            // rewritten.
            UpdateAssociated(false);
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            AddRemove(dataGridViewNotAssociated, notAssociatedInputs, true);
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            AddRemove(dataGridViewAssociated, associatedInputs, false);
        }

        /// <summary>
        /// A double-click does the same as the matching button.
        /// </summary>
        private void dataGridViewNotAssociated_CellDoubleClick(
            object sender,
            DataGridViewCellEventArgs e)
        {
            AddRemove(dataGridViewNotAssociated, notAssociatedInputs, true);
        }

        private void dataGridViewAssociated_CellDoubleClick(
            object sender,
            DataGridViewCellEventArgs e)
        {
            AddRemove(dataGridViewAssociated, associatedInputs, false);
        }

        /// <summary>
        /// Writes the changed inputs of every device. BeginSet is called once, on the system of the
        /// first changed input, and EndSet runs in the finally block even if a write throws. When
        /// nothing was changed, neither is called and the dialog still closes with OK.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            try
            {
                TransPCSystem system = null;
                try
                {
                    foreach (LogicalDevice ld in deviceList)
                    {
                        foreach (LogicalInput input in ld.Inputs)
                        {
                            if (!input.Changed)
                            {
                                continue;
                            }

                            // Converts the associations back to device inputs in the order of the
                            // in-memory array.
                            var tpcInput = new Input[input.AssociatedInputs.Length];
                            for (var i = 0; i < tpcInput.Length; ++i)
                            {
                                tpcInput[i] = input.AssociatedInputs[i].TpcInput;
                            }

                            if (system == null)
                            {
                                input.TpcInput.TransPCSystem.BeginSet();
                                system = input.TpcInput.TransPCSystem;
                            }

                            input.TpcInput.SetAssociatedChannels(tpcInput);
                        }
                    }
                }
                finally
                {
                    if (system != null)
                    {
                        system.EndSet();
                    }
                }

                // Reached only after every write and EndSet have succeeded.
                DialogResult = DialogResult.OK;
            }
            catch (TransPCException ex)
            {
                // Only TransPCException is caught; listeners may set Handled.
                var args = new TpcExceptionEventArgs(ex);
                if (TpcExceptionOccurred != null)
                {
                    TpcExceptionOccurred.Invoke(this, args);
                }

                // If handled, the failure is traced as a warning and the dialog stays open, since
                // DialogResult is not set; if not, it is traced as an error and rethrown.
                if (args.Handled)
                {
                    TpcControlsTracer.Tracer.TraceException(
                        TraceEventType.Warning,
                        "Error setting associated channels",
                        ex);
                }
                else
                {
                    TpcControlsTracer.Tracer.TraceException(
                        TraceEventType.Error,
                        "Error setting associated channels",
                        ex);
                    throw;
                }
            }

            return;
        }

        /// <summary>
        /// Event to notify listeners that a
        /// Solrilor.TransPC.Devices.Api2.TransPCException has been thrown.
        /// </summary>
        public event EventHandler<TpcExceptionEventArgs> TpcExceptionOccurred;
    }
}
