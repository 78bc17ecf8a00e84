/*
 * Formula functions that resolve a channel argument to its trace data or its name, report device,
 * board and input counts, and return fixed numbers. GetChName and GetTrace both read the
 * argument's metadata for a ChannelInfo (hardware channel) or ChannelInfoFile (file channel) and
 * branch on which one is present. GetTrace also accepts a string, which it classifies as a file
 * path, a job descriptor, a reference name or an input name. Hardware lookups go through the
 * shared TpcSystemHolder.TheTpcSystem, and the count functions call ctx.CheckChannelStatus before
 * indexing into it.
 */
using System;
using System.Linq;
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using System.IO;
using Solrilor.Experiment;
using Solrilor.DataSources;
using System.Windows.Forms;
using Solrilor.Help;
using System.Runtime.CompilerServices;
using Solrilor.FileImport.Ifc;
using Solrilor.Interfaces.Application;
using Solrilor.SignalProcessing;
using Solrilor.FFT;
using Solrilor.Graph;
using System.Security.Cryptography;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using CSharpArgumentInfo = Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo;
using CSharpArgumentInfoFlags = Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags;
using CSharpBinderFlags = Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags;
using Solrilor.Licenses;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;


namespace Solrilor.FormulaEditor
{
	public static partial class Functions
	{
		public static IpValue GetChName(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			IpValue arg = args[0];
			ChannelInfo chInfo;
			ChannelInfoFile chFileInfo;
			// If both entries are present, ChannelInfo wins, because chInfo is tested first below.
			if ((bool)arg.MetaData.Contains("ChannelInfo", true))
				chInfo = arg.MetaData.ChannelInfo;
			else
				chInfo = null;
			if ((bool)arg.MetaData.Contains("ChannelInfoFile", true))
				chFileInfo = arg.MetaData.ChannelInfoFile;
			else
				chFileInfo = null;

			if (chInfo != null)
			{
				TransPCSystem system = TpcSystemHolder.TheTpcSystem;
				// chInfo.Input is 1-based, so subtracting 1 gives the list index: Input 1 reads
				// Inputs[0].
				Input input = system.Devices[chInfo.Device].Boards[chInfo.Board].Inputs[chInfo.Input - 1];
				String res = input.GetAttribute("ChName");
				// A missing attribute becomes an empty string, so the caller always gets a string
				// value.
				return new IpValue(res == null ? "" : res);
			}
			else if (chFileInfo != null)
			{
				String res = chFileInfo.ChannelName;
				return new IpValue(res == null ? "" : res);
			}
			// Reached only when the argument carries neither metadata entry.
			throw new EvalError("Not compatible type");
		}
		public static IpValue GetTrace(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			IpValue arg = args[0];
			int blockIx = 0;
			int chIx = 0;
			int filterIx = -1;
			ChannelInfo chInfo = null;
			ChannelInfoFile chFileInfo = null;
			IReferenceObject refObj = null;
			String ambObject = null;
			// Omitted arguments keep their defaults: block 0, channel 0 and filter -1. A fourth
			// argument of 2 gives filterIx 1.
			if (args.Length >= 2)
				blockIx = args[1].IntValue;
			if (args.Length >= 3)
				chIx = args[2].IntValue;
			if (args.Length >= 4)
				filterIx = args[3].IntValue - 1;  //Formula Channels start at 1!
			// A string is tested in this order: known HDF extension, then a job descriptor with at
			// least one input, then a registered reference, and otherwise it is kept as an input
			// name.
			if (arg.IsString)
			{
				String s = arg.StringValue;
				if (ExperimentHandle.IsKnownHdfExtension(s))
				{
					chFileInfo = new ChannelInfoFile(s, blockIx, chIx, 1, "");
				}
				else
				{
					JobDescr job = JobDescr.FromString(s, false);
					InputDesignation inpDes = job.Inputs.FirstOrDefault();
					if (inpDes != null)
					{
						// InputIx + 1 stores the 1-based input number that ChannelInfo uses
						// elsewhere.
						chInfo = new ChannelInfo(inpDes.DevIx, inpDes.Board, inpDes.InputIx + 1, chIx, 1);
						chInfo.CalculationType = inpDes.MathType;
					}
					else  // Not formel Input
					{
						refObj = ReferenceManager.Instance.FindReference(s);
						if (refObj == null)   // not reference  either
							ambObject = s;
					}
				}
			}
			else if ((bool)arg.MetaData.Contains("ChannelInfo", true))
				chInfo = arg.MetaData.ChannelInfo;
			else if ((bool)arg.MetaData.Contains("ChannelInfoFile", true))
				chFileInfo = arg.MetaData.ChannelInfoFile;

			if (chInfo != null)   // ChannelInfo  is provided directly
				return ctx.GetHardwareChannel(chInfo.Device, chInfo.Board, chInfo.Input, chIx, filterIx, (int)chInfo.CalculationType);
			else if (chFileInfo != null)    // File Channel is provided direct
			{
				if (ExperimentHandle.IsTps5(chFileInfo.FilePath))
					return (IpValue)ctx.OpenFFTFile(chFileInfo.FilePath);
				else
					return (IpValue)ctx.OpenFile(chFileInfo.FilePath, 0, blockIx, chIx, filterIx);
			}
			else if (refObj != null)   // Reference Channel is provided
				return ctx.OpenReference(refObj.Name, blockIx, chIx, filterIx);
			else if (ambObject != null)  // Channelname of type string is provided
			{
				TransPCSystem system = TpcSystemHolder.TheTpcSystem;
				Input chInput = system.GetInputByName(ambObject);
				if (chInput == null)
					return new IpValue(double.NaN);
				int dev = chInput.Device.DeviceIndex;
				int board = chInput.Board.BoardAddress - 65;   // Board addresses are letters, 'A' is board 0
				// Converts to the 1-based input number GetChannel receives. For example, board 'C'
				// (67) becomes 2, and InputIndex 0 becomes 1.
				int inp = chInput.InputIndex + 1;
				return GetChannel(ctx, dev, board, inp, chIx, filterIx);
			}
			else
				throw new NotSupportedException("Doesn't support this trace type");


		}

		/// <summary>
		/// The three AudioFS functions ignore their arguments and return a fixed sample rate.
		/// </summary>
		public static IpValue AudioFS44100(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			return new IpValue(44100.0);
		}

		public static IpValue AudioFS22050(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			return new IpValue(22050.0);
		}
		public static IpValue AudioFS11025(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			return new IpValue(11025.0);
		}


		public static IpValue GetNrOfDevices(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			TransPCSystem system = TpcSystemHolder.TheTpcSystem;
			// Device, board and input are all passed as -1 here because no index is given.
			ctx.CheckChannelStatus(-1, -1, -1, true);
			return new IpValue(system.Devices.Count);
		}

		public static IpValue GetNrOfBoards(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			TransPCSystem system = TpcSystemHolder.TheTpcSystem;
			// The double argument is truncated, so 1.9 selects device 1. The index is not
			// range-checked before Devices is indexed.
			int devIx = (int)args[0].DoubleValue;
			ctx.CheckChannelStatus(devIx, -1, -1, true);
			return new IpValue(system.Devices[devIx].Boards.Count);
		}

		public static IpValue GetNrOfInputs(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			TransPCSystem system = TpcSystemHolder.TheTpcSystem;
			int devIx = (int)args[0].DoubleValue;
			int boardIx = (int)args[1].DoubleValue;
			ctx.CheckChannelStatus(devIx, boardIx, -1, true);
			return new IpValue(system.Devices[devIx].Boards[boardIx].Inputs.Count);
		}

		public static IpValue SetFormulaError(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			String msg = args[0].StringValue;
			ctx.AbortFormula(msg);
			// Returns null after asking the context to abort the formula with the given message.
			return null;
		}

		/// <summary>
		/// These version functions return fixed constants from 0.0 to 5.0 and read nothing from the
		/// hardware.
		/// </summary>
		public static IpValue ProgramVersion(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			return new IpValue(0.0);
		}

		public static IpValue ServerVersion(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			return new IpValue(1.0);
		}
		public static IpValue BoardHardwareVersion(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			return new IpValue(2.0);
		}
		public static IpValue BoardDriverVersion(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			return new IpValue(3.0);
		}
		public static IpValue BoardFirmwareVersion(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			return new IpValue(4.0);
		}
		public static IpValue InputHardwareVersion(IIpContext ctx, String AssingmentVar, IpValue[] args)
		{
			return new IpValue(5.0);
		}


	}
}
