using Solrilor.DataSources;
using Solrilor.Experiment;
using Solrilor.FormulaInterface;
using Solrilor.Interfaces.Application;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Microsoft.CSharp.RuntimeBinder;
using static Solrilor.FormulaEditor.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Provides an context for the evaluation of an instance of <see cref="TIpParser"/>.
    /// </summary>
    public partial class IpContext : MarshalByRefObject, IIpContext, IDisposable
    {
        #region Private Methods
        /// <summary>
        /// Retrieves the <see cref="WaveformFFTInfo"/> from the specified variable.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <returns>The <see cref="WaveformFFTInfo"/>.</returns>
        private WaveformFFTInfo GetFFTInfo(IpValue variable)
        {
            WaveformFFTInfo waveformFFT = null;

            // The result is never null. A missing "WaveformFFTInfo" key and a stored null both
            // produce a fresh default WaveformFFTInfo, so callers can use it without a null check.
            if (variable.MetaData.Contains("WaveformFFTInfo"))
            {
                object t = variable.MetaData.WaveformFFTInfo;

                if (t == null)
                {
                    waveformFFT = new WaveformFFTInfo();
                }

                else
                {
                    // A stored value of any other type makes this cast throw InvalidCastException.
                    waveformFFT = (WaveformFFTInfo)t;
                }
            }

            else
            {
                waveformFFT = new WaveformFFTInfo();
            }

            return waveformFFT;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Evaluates the specified node without assigning to an assignment variable.
        /// </summary>
        /// <param name="node">The node that should be evaluated.</param>
        /// <returns>The result as an instance of <see cref="IpValue"/>.</returns>
        public IpValue EvaluateNode(TIpTreeNode node)
        {
            return EvaluateNode(null, node);
        }

        /// <summary>
        /// Evaluates the specified <see cref="TIpTreeNode"/> and returns an <see cref="IpValue"/>.
        /// </summary>
        /// <param name="assignmentVariable">The assignment variable.</param>
        /// <param name="node">The <see cref="TIpTreeNode"/>.</param>
        /// <returns>The <see cref="IpValue"/>.</returns>
        /// <exception cref="InvalidOperationException">Invalid Data Found.</exception>
        public IpValue EvaluateNode(string assignmentVariable, TIpTreeNode node)
        {
            // Node kinds are matched on their exact runtime type, not with "is". A subclass of one
            // of these node types therefore matches none of the branches and reaches the
            // InvalidOperationException at the end.
            Type nodeType = node.GetType();

            if (nodeType == typeof(TIpConstTreeNode))
            {
                var constNode = (TIpConstTreeNode)node;
                return new IpValue(constNode.Value);
            }

            if (nodeType == typeof(TIpConstComplexTreeNode))
            {
                var constNode = (TIpConstComplexTreeNode)node;
                return new IpValue(0, constNode.Value);
            }

            if (nodeType == typeof(TIpVarTreeNode))
            {
                var varNode = (TIpVarTreeNode)node;

                // The current scope is searched first and the global scope only as a fallback, so
                // a local symbol hides a global one with the same name.
                IpValue variable = CurrentScope.ResolveSymbol(varNode.Name);

                if (variable == null)
                {
                    variable = GlobalScope.ResolveSymbol(varNode.Name);
                }

                if (variable == null)
                {
                    throw new EEvalError(FormulaEditor.UndefinedName, varNode.LineNr, varNode.NodeStart, varNode.NodeLength, varNode.SourcePath);
                }

                // The resolved symbol is not returned directly; it is always passed through
                // OpenVariableValue first.
                variable = OpenVariableValue(varNode, variable);
                return variable;
            }

            if (nodeType == typeof(TIpFuncTreeNode))
            {
                var funcNode = (TIpFuncTreeNode)node;
                // The assignment target is stored on the node before evaluation, so the function
                // can see which variable its result goes to. A null value means the result is not
                // being assigned.
                funcNode.AssignmentVariable = assignmentVariable;
                return EvaluateFuncNode(funcNode);
            }

            if (nodeType == typeof(TIpUserFuncTreeNode))
            {
                var userFncNode = (TIpUserFuncTreeNode)node;
                userFncNode.AssignmentVariable = assignmentVariable;
                IpValue value = EvaluateUserFuncNode(userFncNode);
                // The step-out and step-over flags are cleared only after the user function
                // returns normally. If evaluation throws, these two calls are skipped.
                ReleaseStepOutFlag(userFncNode);
                ReleaseStepOverFlag(userFncNode);
                return value;
            }

            if (nodeType == typeof(TIpTPCTreeNode))
            {
                var TPCNode = (TIpTPCTreeNode)node;

                ChannelInfo channelinfo = TPCNode.Chn;
                // The flags are checked in a fixed order. ShowBlockLength wins over
                // ShowSampleFrequency, and both win over the calculation type. In that case the
                // node gives a number instead of a waveform.
                if (channelinfo.ShowBlockLength)
                {
                    Input input = GetInput(channelinfo, TPCNode);
                    return new IpValue(input.RecordedBlocks.Count);
                }

                else if (channelinfo.ShowSampleFrequency)
                {
                    Input input = GetInput(channelinfo, TPCNode);
                    return new IpValue(input.Board.TimeBaseSettings.SamplingFrequency);
                }

                else if (channelinfo.CalculationType == CalculationType.Averaging)
                {
                    IpValue hardwareChannel = GetAveragingChannel(channelinfo, TPCNode);
                    // The channel value takes the source token's text as its name, so later output
                    // shows the name as written in the formula.
                    hardwareChannel.Name = TPCNode.Token.Text;
                    return hardwareChannel;
                }

                else
                {
                    IpValue hardwareChannel = GetHardwareChannel(channelinfo, TPCNode);
                    hardwareChannel.Name = TPCNode.Token.Text;
                    return hardwareChannel;
                }
            }

            if (nodeType == typeof(TIpTPCFTreeNode))
            {
                var TPCreferenceNode = (TIpTPCFTreeNode)node;

                if (TPCreferenceNode.IsReference)
                {
                    // if channel is a reference
                    IpValue blockNodeValue = EvaluateNode(TPCreferenceNode.BlockVariable);
                    // The block and channel expressions must both give numbers. They are later
                    // truncated to int, so 2.9 becomes block 2.
                    if (!blockNodeValue.IsNumber)
                    {
                        throw new EEvalError(FormulaEditor.ExpectedNumber, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
                    }

                    IpValue channelNrNodeValue = EvaluateNode(TPCreferenceNode.ChannelNr);
                    if (!channelNrNodeValue.IsNumber)
                    {
                        throw new EEvalError(FormulaEditor.ExpectedNumber, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
                    }

                    // The marker is evaluated after the block and channel checks, so a non-number
                    // block or channel reports its error before any marker error.
                    int markerNr = EvaluateMarkerNode(TPCreferenceNode.FMarkerNode);

                    // The evaluated channel number is used as-is as the index into the reference's
                    // channel list.
                    return OpenReference(TPCreferenceNode.FFilename, TPCreferenceNode, (int)blockNodeValue.DoubleValue, TPCreferenceNode.BlockNrDefinedByUser, (int)channelNrNodeValue.DoubleValue, markerNr);
                }

                else if (ExperimentHandle.IsTps5(TPCreferenceNode.FFilename))
                {
                    // if channel is not a reference
                    WaveformFFT waveformFFT = OpenFFTFile(TPCreferenceNode.FFilename);
                    return new IpValue(waveformFFT);
                }

                else
                {
                    // if channel is not a reference
                    Waveform waveform = OpenFile(TPCreferenceNode);

                    return new IpValue(waveform);
                }
            }

            if (nodeType == typeof(TIpIdentifierTreeNode))
            {
                var ident = (TIpIdentifierTreeNode)node;

                if (ident.IsChar)
                {
                    // A one-character identifier becomes a single char value. A longer one becomes
                    // a list of chars, and an empty identifier gives an empty list.
                    if (ident.Identifier.Length == 1)
                    {
                        return new IpValue(ident.Identifier[0]);
                    }

                    else
                    {
                        var cArray = new List<Object>();
                        for (int i = 0; i < ident.Identifier.Length; i++)
                        {
                            cArray.Add(ident.Identifier[i]);
                        }

                        return new IpValue(cArray);
                    }
                }

                else
                {
                    // An identifier that is not a char is kept as a string value, unchanged.
                    return new IpValue(TDataType.dtString, ident.Identifier);
                }
            }

            if (nodeType == typeof(TIpGetArrayListNode))
            {
                var arrAccNode = (TIpGetArrayListNode)node;
                IpValue[] ranks;
                IpValue arrayHolder = EvaluateArrayAccessVar(arrAccNode, false, out ranks);
                if (arrayHolder != null)
                {
                    // The array holder is indexed with every evaluated rank at once.
                    return arrayHolder[ranks];
                }

                else
                {
                    throw new EEvalError(FormulaEditor.UndefinedName, arrAccNode.LineNr, arrAccNode.NodeStart, arrAccNode.NodeLength, arrAccNode.SourcePath);
                }
            }

            if (nodeType == typeof(TIpEndFormula))
            {
                // This sets the end-of-formula flag and returns null, so any caller of
                // EvaluateNode must allow a null result here.
                _shouldEndFormula = true;
                return null;
            }

            if (nodeType == typeof(TIpReferenceTreeNode))
            {
                // handle reference node
                var refNode = (TIpReferenceTreeNode)node;
                // The block number fixed on the node is the default. It is used only when the node
                // has no block expression.
                int blockNr = refNode.BlockNr;
                if (refNode.BlockNode != null)
                {
                    IpValue v = EvaluateNode(refNode.BlockNode);
                    if (!v.IsNumber)
                    {
                        // A block expression that is not a number is reported as UndefinedName,
                        // not ExpectedNumber.
                        throw new EEvalError(FormulaEditor.UndefinedName, refNode.BlockNode.LineNr, refNode.BlockNode.NodeStart, refNode.BlockNode.NodeLength, refNode.SourcePath);
                    }

                    // Fractions are truncated toward zero, so -0.5 gives block 0.
                    blockNr = (int)v.DoubleValue;
                }

                // if there is a message of an error don't try to read file
                if (_evaluateFileExist || _evaluateFileIndexExist)
                {
                    var customWaveform = new IpValue(new Waveform())
                    {
                        Name = refNode.ReferenceName
                    };

                    return customWaveform;
                }

                else
                {
                    int markerNr = EvaluateMarkerNode(refNode.MarkerNode);
                    // Named references always use channel index 0.
                    var reference = OpenReference(refNode.ReferenceName, refNode, blockNr, refNode.BlockNrDefinedByUser, 0, markerNr);

                    reference.Name = refNode.ReferenceName;

                    return reference;
                }
            }

            if (nodeType == typeof(TIpIfTernaryOperator))
            {
                // handle if-then node
                var ifTernaryNode = (TIpIfTernaryOperator)node;
                bool ternaryCond = EvaluateCond(ifTernaryNode.Condition);

                // Only the selected branch is evaluated, so the other branch's side effects and
                // errors never happen.
                return ternaryCond
                    ? EvaluateNode(ifTernaryNode.Expression1)
                    : EvaluateNode(ifTernaryNode.Expression2);
            }

            // Any node type not matched above ends up here.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Opens the reference with the specified name.
        /// </summary>
        /// <param name="referenceName">Name of the reference.</param>
        /// <param name="channelIndex">Index of the channel.</param>
        /// <param name="blockNr">The block nr.</param>
        /// <param name="markerNr">The marker nr.</param>
        /// <returns>The <see cref="IpValue"/> containing the reference.</returns>
        public IpValue OpenReference(string referenceName, int channelIndex, int blockNr, int markerNr)
        {
            // No node is passed, so every error from this overload is an InvalidOperationException
            // without source position. The block number counts as not defined by the user.
            return OpenReference(referenceName, null, blockNr, false, channelIndex, markerNr);
        }

        /// <summary>
        /// Opens the reference.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="referenceNode">The reference node.</param>
        /// <param name="blockNr">The block nr.</param>
        /// <param name="chanIdx">Index of the <see cref="IpValue"/> channel.</param>
        /// <param name="markerIdx">The marker idx.</param>
        /// <param name="blockDefinedByUser">If the block nr was defined by the user</param>
        /// <returns>The <see cref="IpValue"/> containing the reference.</returns>
        /// <exception cref="EEvalError">
        /// Reference could not be found. or Reference does not contain any data!
        /// or
        /// Reference does not contain any data!
        /// or
        /// Reference does not contain any data or
        /// Could not open data file for variable or Could not open data file for variable.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Reference could not be found. or Reference does not contain any data! or Reference does not contain any data! or Reference does not contain any data or Could not open data file for variable. or Could not open data file for variable.
        /// </exception>
        private IpValue OpenReference(string name, TIpTreeNode referenceNode, int blockNr, bool blockDefinedByUser, int chanIdx, int markerIdx)
        {
            IReferenceObject referenceobject = _externFormulaElements.GetReference(name);

            if (referenceobject == null)
            {
                if (referenceNode != null)
                {
                    // With a node, errors are EEvalError carrying its line and position. Without a
                    // node, the same message is raised as InvalidOperationException.
                    throw new EEvalError(FormulaEditor.ReferenceNotFound, referenceNode.LineNr, referenceNode.NodeStart, referenceNode.NodeLength, referenceNode.SourcePath);
                }

                else
                {
                    throw new InvalidOperationException(FormulaEditor.ReferenceNotFound);
                }
            }

            // When data availability is ignored, a null Data skips the type branches below and
            // falls into the final branch as a raw reference value.
            if (!FormulaEnvironment.IgnoreDataAvailability && referenceobject.Data == null)
            {
                if (referenceNode != null)
                {
                    throw new EEvalError(FormulaEditor.ReferenceIsEmpty, referenceNode.LineNr, referenceNode.NodeStart, referenceNode.NodeLength, referenceNode.SourcePath);
                }

                else
                {
                    throw new InvalidOperationException(FormulaEditor.ReferenceIsEmpty);
                }
            }

            if (referenceobject.Data is List<string>)
            {
                List<string> channelList = (List<string>)referenceobject.Data;

                if (!FormulaEnvironment.IgnoreDataAvailability && channelList.Count == 0)
                {
                    if (referenceNode != null)
                    {
                        throw new EEvalError(FormulaEditor.ReferenceIsEmpty, referenceNode.LineNr, referenceNode.NodeStart, referenceNode.NodeLength, referenceNode.SourcePath);
                    }

                    else
                    {
                        throw new InvalidOperationException(FormulaEditor.ReferenceIsEmpty);
                    }
                }

                // Only the upper bound is checked here. If data availability is ignored and the
                // list is empty, index 0 still fails, because 0 >= 0.
                if (chanIdx >= channelList.Count)
                {
                    if (referenceNode != null)
                    {
                        throw new EEvalError(FormulaEditor.InvalidChannelNumber, referenceNode.LineNr, referenceNode.NodeStart, referenceNode.NodeLength, referenceNode.SourcePath);
                    }

                    else
                    {
                        throw new InvalidOperationException(FormulaEditor.InvalidChannelNumber);
                    }
                }

                // for reference created by the plot manager
                TpcChannelInfo tpcChannelInfo = RegexPatterns.CheckDragString(channelList[chanIdx]);
                if (tpcChannelInfo != null)
                {
                    // the reference describes a measurement in the TPC
                    var chnInfo = new ChannelInfo(tpcChannelInfo.DeviceIndex, tpcChannelInfo.BoardAddress, tpcChannelInfo.InputNumber + 1, blockNr, 0);
                    IpValue value = GetHardwareChannel(chnInfo, referenceNode, markerIdx);
                    value.Reference = referenceobject;
                    return value;
                }

                else if (FormulaEnvironment.IgnoreDataAvailability)
                {
                    // ignoring this error to show the toaster warning
                    return new IpValue(referenceobject);
                }

                else
                {
                    // This error carries no source position, even when a node is available.
                    throw new InvalidOperationException(FormulaEditor.ReferenceIsEmpty);
                }
            }

            // for reference created by the plot manager
            else if (referenceobject.Data is List<Tpc5FileDescription>)
            {
                List<Tpc5FileDescription> channelList = (List<Tpc5FileDescription>)referenceobject.Data;
                if (!FormulaEnvironment.IgnoreDataAvailability && channelList.Count == 0)
                {
                    if (referenceNode != null)
                    {
                        throw new EEvalError(FormulaEditor.ReferenceIsEmpty, referenceNode.LineNr, referenceNode.NodeStart, referenceNode.NodeLength, referenceNode.SourcePath);
                    }

                    else
                    {
                        throw new InvalidOperationException(FormulaEditor.ReferenceIsEmpty);
                    }
                }

                if (chanIdx >= channelList.Count)
                {
                    if (referenceNode != null)
                    {
                        throw new EEvalError(FormulaEditor.InvalidChannelNumber, referenceNode.LineNr, referenceNode.NodeStart, referenceNode.NodeLength, referenceNode.SourcePath);
                    }

                    else
                    {
                        throw new InvalidOperationException(FormulaEditor.InvalidChannelNumber);
                    }
                }

                // the reference describes a dat file
                Tpc5FileDescription channel = channelList[chanIdx];

                // A null waveform from OpenFile is turned into CouldNotOpenDataFileForVariable.
                Waveform channelWfm = OpenFile(channel.FilePath, channel.MeasurementNumber, channel.Channel, blockNr, markerIdx);

                if (channelWfm == null)
                {
                    if (referenceNode != null)
                    {
                        throw new EEvalError(FormulaEditor.CouldNotOpenDataFileForVariable, referenceNode.LineNr, referenceNode.NodeStart, referenceNode.NodeLength, referenceNode.SourcePath);
                    }

                    else
                    {
                        throw new InvalidOperationException(FormulaEditor.CouldNotOpenDataFileForVariable);
                    }
                }

                // The waveform value keeps a link to its reference object.
                return new IpValue(channelWfm, referenceobject);
            }

            else if (referenceobject.Data is List<AveragingChannel>)
            {
                // -1 means no marker. Any other marker makes averaged channels fail before the
                // list is examined, with ArgumentException whether or not a node is present.
                if (markerIdx != -1)
                {
                    throw new ArgumentException(FormulaEditor.MarkerNotSupportedForAveragedChannels);
                }

                List<AveragingChannel> channelList = (List<AveragingChannel>)referenceobject.Data;

                if (!FormulaEnvironment.IgnoreDataAvailability && channelList.Count == 0)
                {
                    if (referenceNode != null)
                    {
                        throw new EEvalError(FormulaEditor.ReferenceIsEmpty, referenceNode.LineNr, referenceNode.NodeStart, referenceNode.NodeLength, referenceNode.SourcePath);
                    }

                    else
                    {
                        throw new InvalidOperationException(FormulaEditor.ReferenceIsEmpty);
                    }
                }

                if (chanIdx >= channelList.Count)
                {
                    if (referenceNode != null)
                    {
                        throw new EEvalError(FormulaEditor.InvalidChannelNumber, referenceNode.LineNr, referenceNode.NodeStart, referenceNode.NodeLength, referenceNode.SourcePath);
                    }

                    else
                    {
                        throw new InvalidOperationException(FormulaEditor.InvalidChannelNumber);
                    }
                }

                // the reference describes an averaging channel
                AveragingChannel avgChan = channelList[chanIdx];
                var chanInfo = new ChannelInfo(
                    avgChan.DeviceIndex,
                    avgChan.BoardIndex,
                    avgChan.InputIndex + 1,
                    blockNr,
                    0);

                IpValue value = GetAveragingChannel(chanInfo, referenceNode);
                value.Reference = referenceobject;
                return value;
            }

            // anything else (TransPC does not which data this is so we need to let the other side do the reading)
            else
            {
                // Data of unknown type is passed through unread, with Reference set so the
                // receiving side can do the reading.
                return new IpValue(referenceobject) { Reference = referenceobject };
            }
        }

        /// <summary>
        /// Gets the hardware channel.
        /// </summary>
        /// <param name="channelInfo">The channelinfo.</param>
        /// <param name="n">The n.</param>
        /// <returns>The <see cref="IpValue"/> containing the hardware channel.</returns>
        /// <exception cref="EEvalError">
        /// Block not found. or Invalid marker nr.
        /// </exception>
        /// <exception cref="ArgumentException">Block not found. or Invalid marker nr.</exception>
        private IpValue GetHardwareChannel(ChannelInfo channelInfo, TIpTreeNode n)
        {
            return GetHardwareChannel(channelInfo, n, -1);
        }

        /// <summary>
        /// Gets the hardware channel.
        /// </summary>
        /// <param name="channelInfo">The channel info.</param>
        /// <param name="n">The node.</param>
        /// <param name="markerNr">The marker Nr.</param>
        /// <returns>The <see cref="IpValue"/> containing the hardware channel.</returns>
        /// <exception cref="EEvalError">
        /// Block not found.
        /// or
        /// Invalid marker nr.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Block not found.
        /// or
        /// Invalid marker nr.
        /// </exception>
        private IpValue GetHardwareChannel(ChannelInfo channelInfo, TIpTreeNode n, int markerNr)
        {
            // Temporary solution create input from ChannelInfo
            Input input = GetInput(channelInfo, n);

            int blockStartNr = 0;
            // The start block is chosen in order: an explicit block, then the identifier resolved
            // in the current scope and then the global scope, otherwise 0.
            if (channelInfo.Block != null)
            {
                blockStartNr = channelInfo.Block.Value;
            }

            else if (!string.IsNullOrEmpty(channelInfo.Identifier))
            {
                IpValue block = CurrentScope.ResolveSymbol(channelInfo.Identifier);
                if (block == null)
                {
                    block = GlobalScope.ResolveSymbol(channelInfo.Identifier);
                }

                if (block == null)
                {
                    if (n != null)
                    {
                        throw new EEvalError(FormulaEditor.UndefinedName, n.LineNr, n.NodeStart, n.NodeLength, n.SourcePath);
                    }

                    else
                    {
                        throw new ArgumentException(FormulaEditor.UndefinedName);
                    }
                }

                // The identifier's value is truncated to int.
                blockStartNr = (int)block.DoubleValue;
            }

            if (!_environment.IgnoreDataAvailability)
            {
                // Valid blocks are 0 to count-1. With 3 recorded blocks, block 3 gives
                // BlockNotFound. This check is skipped when data availability is ignored.
                if (blockStartNr < 0 || blockStartNr >= input.RecordedBlocks.Count)
                {
                    if (n != null)
                    {
                        throw new EEvalError(FormulaEditor.BlockNotFound, n.LineNr, n.NodeStart, n.NodeLength, n.SourcePath);
                    }

                    else
                    {
                        throw new ArgumentException(FormulaEditor.BlockNotFound);
                    }
                }
            }

            // If it's a TPC node, check if it has a marker node as well
            if (n is TIpTPCTreeNode)
            {
                TIpTPCTreeNode tpcNode = (TIpTPCTreeNode)n;
                // For TPC nodes, the marker from the node replaces the markerNr argument.
                markerNr = EvaluateMarkerNode(tpcNode.MarkerNode);
            }

            // If we have a marker specified
            if (markerNr != -1)
            {
                // The marker is checked against the input before any data is read.
                if (!CheckMarker(input, markerNr))
                {
                    if (n != null)
                    {
                        throw new EEvalError(FormulaEditor.InvalidMarkerNr, n.LineNr, n.NodeStart, n.NodeLength, n.SourcePath);
                    }

                    else
                    {
                        throw new ArgumentException(FormulaEditor.InvalidMarkerNr);
                    }
                }

                // The abort callback lets FromChannel stop a long read when ShouldAbort returns
                // true.
                IpContext ctx = this;
                Waveform result = Functions.FromChannel(input, blockStartNr, markerNr, channelInfo, _environment.IgnoreDataAvailability, new Func<bool>(() => ctx.ShouldAbort()));
                var value = new IpValue(result);
                value.MetaData.ChannelInfo = channelInfo;
                return value;
            }

            else
            {
                // no marker selected
                // only block nr passed via channelInfo
                IpContext ctx = this;
                Waveform result = Functions.FromChannel(input, blockStartNr, channelInfo, _environment.IgnoreDataAvailability, new Func<bool>(() => ctx.ShouldAbort()));
                var value = new IpValue(result);
                value.MetaData.ChannelInfo = channelInfo;
                return value;
            }
        }

        /// <summary>
        /// Gets a hardware channel or an averaging channel according to the calculation type.
        /// </summary>
        /// <param name="deviceNr">The device id.</param>
        /// <param name="board">The board adress.</param>
        /// <param name="inputNr">The input nr.</param>
        /// <param name="blockNr">The block nr.</param>
        /// <param name="markerNr">The marker number.</param>
        /// <param name="calculationType">The number of the <see cref="CalculationType"/>.</param>
        /// <returns>The <see cref="IpValue"/> containing the hardware channel or Nan in case of error.</returns>
        public IpValue GetHardwareChannel(int deviceNr, char board, int inputNr, int blockNr, int markerNr, int calculationType)
        {
            // The integer calculation type is cast without a range check. Undefined values go to
            // the default branch.
            var channelInfo = new ChannelInfo(deviceNr, board, inputNr, blockNr, -1);
            CalculationType calcType = (CalculationType)calculationType;
            channelInfo.CalculationType = calcType;

            switch (calcType)
            {
                case CalculationType.Raw:
                    {
                        return GetHardwareChannel(channelInfo, _currentTreeNode, markerNr);
                    }

                // The old TS types are read as averaging channels, and markerNr is ignored for
                // them.
                case CalculationType.Averaging:
                case CalculationType.OldTSFrequencyAndHilbert:
                case CalculationType.OldTSFrequency:
                    {
                        return GetAveragingChannel(channelInfo, _currentTreeNode);
                    }

                default:
                    {
                        // An unsupported type gives NaN instead of throwing.
                        return new IpValue(double.NaN);
                    }
            }
        }

        #endregion
    }
}
