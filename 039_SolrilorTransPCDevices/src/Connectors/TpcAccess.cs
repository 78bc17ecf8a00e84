/*
 * Wraps a native device-access library behind instance methods, so that callers work with managed
 * arrays, strings and the Api2 description types instead of raw pointers. The usual pattern in
 * each method is to take the static DllMutex around a single NativeMethods call, then hand the
 * returned ErrorCode to CheckError, which throws a TransPCException for anything but NOERROR.
 * System setup runs through NewSystem, then BeginSystemDefinition, AddDevice and
 * EndSystemDefinition. After that, parameters, attributes, triggers, metadata and sample data are
 * addressed by device, board and input index, and sample data can also be fetched in batches
 * through ProcessDataRequests. Buffers are either pinned managed arrays or unmanaged allocations
 * that the native side fills, and private Convert/Marshal helpers turn native structs into managed
 * types. The mutex, the per-device disk-space cache and the status-callback holders are static, so
 * every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using Solrilor.TpcAccess;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TpcAccess.Structs;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.Api2.Internal;
using System.Runtime.InteropServices;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;

namespace Solrilor.TransPC.Devices.Connectors
{

	/// <summary>
	/// Contains a mapping of the original C API and is not intended to be used directly by client code.
	/// Use the classes <see cref="Solrilor.TransPC.Devices.Api2"/> instead.
	/// </summary>
	public class TpcAccess : IServiceConnector
	{
		public const int TpcSystemMultiplier = 4096;

		#region Constructor
		/// <summary>
		/// Runs once per AppDomain and hooks process exit, so the native library is shut down even
		/// when no instance is ever finalized.
		/// </summary>
		static TpcAccess()
		{
			// Finalizers not executed on process exit, thus we have
			// to do some cleanup ourselves.
			AppDomain.CurrentDomain.ProcessExit += CurrentDomain_OnProcessExit;
		}

		#endregion


		#region Dll Mutex handling

		/// <summary>
		/// Static, so it serializes native calls across every instance and thread. Monitor locks
		/// are re-entrant, so code already holding it on the same thread, such as a callback
		/// invoked from inside a locked call, can take it again without deadlocking.
		/// </summary>
		internal static object DllMutex = new object();
		private System.Diagnostics.Stopwatch _diskWatch = new System.Diagnostics.Stopwatch();

		/// <summary>
		/// Measured in DateTime ticks of 100 ns, so 20,000,000 ticks is 2 seconds between real
		/// disk-space queries per device.
		/// </summary>
		private const int UPDATE_DELAY = 20000000;
		/// <summary>
		/// The three caches are keyed by device index and are only touched inside DllMutex in
		/// GetFreeDiskSpace. The timestamp dictionary holds DateTime.Now.Ticks of the last
		/// successful read.
		/// </summary>
		private static Dictionary<int, long> _lastDiskSpaceUpdate = new Dictionary<int, long>();
		private static Dictionary<int, ulong> _lastFreeDiskSpace = new Dictionary<int, ulong>();
		private static Dictionary<int, ulong> _lastTotalDiskSpace = new Dictionary<int, ulong>();

		/// <summary>
		/// Takes the shared mutex so termination cannot run in the middle of another thread's
		/// native call. Exceptions from a missing native DLL or from the library itself are
		/// swallowed, because nothing could handle them during shutdown.
		/// </summary>
		static void CurrentDomain_OnProcessExit(object sender, EventArgs e)
		{
			try
			{
				lock (TpcAccess.DllMutex)
				{
					NativeMethods.TPC_TerminateTpcAccess();
				}
			}
			catch (DllNotFoundException)
			{
				//just to make sure no exception are given when the program closes
			}
			catch(Solrilor.TransPC.Devices.Api2.TransPCException)
			{
			}

		}




		#endregion



		#region Constants

		/// <summary>
		/// Maximum number of boards in a device (16).
		/// </summary>
		public const int MaxBoards = 16;

		/// <summary>
		/// Maximum number of inputs on a board (8).
		/// </summary>
		public const int MaxInputs = 8;

		#endregion

		#region Helper methods
		/// <summary>
		/// Converts a board address character to an index.
		/// </summary>
		/// <param name="boardAddress">The input character.</param>
		/// <remarks>'A' corresponds to 0, 'B' to 1, etc., and lower/upper cases are accepted.</remarks>
		public static int BoardCharToIndex(char boardAddress)
		{
			// Upper-casing first makes 'c' and 'C' both map to 2. There is no range check, so a
			// non-letter gives an index outside 0..MaxBoards-1.
			return char.ToUpperInvariant(boardAddress) - 'A';
		}

		/// <summary>
		/// Converts an index to a board address character.
		/// </summary>
		/// <param name="boardAddress">The input index.</param>
		/// <remarks>0 corresponds to 'A', 1 to 'B', etc.</remarks>
		public static char BoardIndexToChar(int boardAddress)
		{
			// Inverse of BoardCharToIndex: 2 gives 'C'. The index is not range-checked.
			return (char)('A' + boardAddress);
		}
		#endregion

		#region Error handling

		/// <summary>
		/// Converts an <see cref="ErrorCode"/> to a human-readable string with additional information.
		/// The returned string has at least <see cref="TPC_ErrorCodeToString"/> representations.
		/// </summary>
		/// <param name="errorCode">Input <see cref="ErrorCode"/>.</param>
		/// <returns>The string representation.</returns>
		public string ErrorToString(ErrorCode errorCode)
		{
			// The native call writes into this 200-character buffer and is told its capacity.
			StringBuilder buffer = new StringBuilder(200);
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_ErrorToString(errorCode, buffer, buffer.Capacity);
			}

			// TRUNCATED still yields the partial text that fit in the buffer. Any other failure
			// gives "?" instead of throwing, so this method is safe to use while building an error
			// message.
			if (err == ErrorCode.NOERROR)
				return buffer.ToString();
			else if (err == ErrorCode.TRUNCATED)
				return buffer.ToString();
			else
				return "?";
		}

		#endregion

		#region General methods (Maybe better to move them somewhere else)
		public int GetApiVersion()
		{
			lock (DllMutex)
			{
				return NativeMethods.TPC_GetApiVersion();
			}
		}

		/// <summary>
		/// Returns the cached free space when the last successful read for this device is less than
		/// 2 seconds old, and otherwise queries the device. It also refreshes the cached total that
		/// GetTotalDiskSpace reads, so both values come from the same native call.
		/// </summary>
		public ulong GetFreeDiskSpace(int deviceIndex)
		{
			lock (DllMutex)
			{
				// The first request for a device seeds a timestamp of 0, so the age check below
				// always falls through to a real query.
				if (!_lastDiskSpaceUpdate.ContainsKey(deviceIndex))
				{
					_lastDiskSpaceUpdate.Add(deviceIndex, 0);
					_lastFreeDiskSpace.Add(deviceIndex, 0);
					_lastTotalDiskSpace.Add(deviceIndex, 0);
				}

				// Example: with a last update at tick T, a call at T + 15,000,000 (1.5 s) returns
				// the cached value, and a call at T + 25,000,000 queries again.
				if (DateTime.Now.Ticks - _lastDiskSpaceUpdate[deviceIndex] < UPDATE_DELAY)
				{
					return _lastFreeDiskSpace[deviceIndex];
				}

				ulong freeDiskSpace = 0;
				ulong totalDiskSpace = 0;
				ErrorCode err = NativeMethods.TPC_GetFreeDiskSpace(deviceIndex, ref freeDiskSpace, ref totalDiskSpace);
				_diskWatch.Start();

				// Only a successful read updates the timestamp and the cache. A failure returns 0
				// but leaves the timestamp unchanged, so the next call retries immediately instead
				// of caching the failure.
				if (err == ErrorCode.NOERROR)
				{
					_lastDiskSpaceUpdate[deviceIndex] = DateTime.Now.Ticks;
					_lastFreeDiskSpace[deviceIndex] = freeDiskSpace;
					_lastTotalDiskSpace[deviceIndex] = totalDiskSpace;
					return freeDiskSpace;
				}
				else
				{
					return 0;
				}
			}
		}
		/// <summary>
		/// Calls GetFreeDiskSpace only for its side effect of refreshing the cache, then reads the
		/// cached total. After a failed query this is the last good total, or 0 if none was ever
		/// read.
		/// </summary>
		public ulong GetTotalDiskSpace(int deviceIndex)
		{
			// Must come before the dictionary read, because it also creates the entry for a device
			// seen for the first time, which keeps the indexer below from throwing.
			ulong f = GetFreeDiskSpace(deviceIndex); //Update last reads
			return _lastTotalDiskSpace[deviceIndex];
		}
		#endregion

		#region System definition

		/// <summary>
		/// The native library assigns the system id, and later system-level calls in this class
		/// take that id.
		/// </summary>
		public int NewSystem()
		{
			int systemId;
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_NewSystem(out systemId);
			}
			CheckError(err);
			return systemId;
		}

		public void DeleteSystem(int id)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_DeleteSystem(id);
			}
			CheckError(err);
		}

		public void BeginSystemDefinition(int systemId)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_BeginSystemDefinitionSystem(systemId);
			}
			CheckError(err);
		}

		/// <summary>
		/// The URL and both timeouts go straight to the native call. The returned index is the
		/// device index used by the per-device methods.
		/// </summary>
		public int AddDevice(int systemId, string url, int recieveTimeOut, int sendTimeOut)
		{
			int index;
			ErrorCode err;
			lock (DllMutex)
			{
		    	err = NativeMethods.TPC_AddDeviceSystemEx(systemId, url, recieveTimeOut, sendTimeOut, out index);
			}
			CheckError(err);
		    return index;
		}

		public void RemoveDevice(int systemId, string url)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_RemoveDeviceSystem(systemId, url);
			}
			CheckError(err);
		}

		/// <summary>
		/// Returns the native code instead of calling CheckError, so the caller decides how to
		/// treat connection failures within the given timeout.
		/// </summary>
		public ErrorCode EndSystemDefinition(int systemId, int connectionTimeoutMilliseconds)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_EndSystemDefinitionSystem(systemId, connectionTimeoutMilliseconds);
			}
			return err;
		}

		public DeviceEntry[] GetDeviceList(int systemId)
		{
			int numDevices;
			ErrorCode err;
			lock (DllMutex)
			{
				// Asks the native side how many devices the system has, then fetches each URL by
				// its position 0..numDevices-1.
				err = NativeMethods.TPC_NumDevicesSystem(systemId, out numDevices);
			}
			CheckError(err);

			var deviceList = new DeviceEntry[numDevices];
			for (int i = 0; i < numDevices; i++)
			{
				deviceList[i] = new DeviceEntry(systemId + i, FetchUrl(systemId, i));
			}
			return deviceList;
		}

		/// <summary>
		/// Builds a full hardware description in three stages: device info through an unmanaged
		/// buffer, board info for each installed board, and input info for each input of those
		/// boards. The first error code is kept and thrown at the end.
		/// </summary>
		public DeviceHardwareDescription GetDeviceInfo(int deviceIx)
		{
			TPC_BoardInfo boardInfo = new TPC_BoardInfo();
			TPC_InputInfo inputInfo = new TPC_InputInfo();
			ErrorCode err;

            //Helper variables when marshalling the structure
            int deviceInfoLength = 288;
            // A fixed-size unmanaged block that is handed to the native call together with its
            // length, then read back with MarshalDeviceInfo. It is freed in the finally block
            // whether or not the call succeeds.
            IntPtr ptr = Marshal.AllocCoTaskMem(deviceInfoLength);
            if (IntPtr.Zero == ptr)
            {
                throw new OutOfMemoryException();
            }
            TPC_DeviceInfo deviceInfo;
            try
            {
                lock (DllMutex)
                {
                    err = NativeMethods.TPC_GetDeviceInfo(deviceIx, ptr, deviceInfoLength);
                }
                if (err == ErrorCode.NOERROR)
                {
                    deviceInfo = MarshalDeviceInfo(ptr);
                }
                else
                {
                    // Satisfies definite assignment. On this path CheckError below throws before
                    // deviceInfo is used.
                    deviceInfo = default(TPC_DeviceInfo);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptr);
            }


			CheckError(err);

			var info = new DeviceHardwareDescription(deviceInfo);

			for (int b = 0; b < MaxBoards; b++)
			{
				// installedBoards is a bit mask with bit b set for board b. For example, 0x5
				// selects boards 0 and 2.
				if ((deviceInfo.installedBoards & (1 << b)) != 0)
				{
					ErrorCode boardErr;
					lock (DllMutex)
					{
						boardErr = NativeMethods.TPC_GetBoardInfo(deviceIx, b, ref boardInfo, Marshal.SizeOf(typeof(TPC_BoardInfo)));
					}
					// Only the first failure is kept: err changes only while it still holds
					// NOERROR, so later board or input errors do not overwrite an earlier one. The
					// loop still finishes all boards before the final CheckError.
					if (err == ErrorCode.NOERROR)
						err = boardErr;
					info.SetBoardInfo(b, ConvertBoardInfo(boardInfo));

					// The input count comes from the board info just read, so each board is
					// queried only for the inputs it reports.
					for (int i = 0; i < boardInfo.numberOfInputs; i++)
					{
						lock (DllMutex)
						{
							boardErr = NativeMethods.TPC_GetInputInfo(deviceIx, b, i, ref inputInfo, Marshal.SizeOf(typeof(TPC_InputInfo)));
						}
						if (err == ErrorCode.NOERROR)
							err = boardErr;
						info.SetInputInfo(b, i, ConvertInputInfo(inputInfo));
					}
				}
			}

			CheckError(err);

			return info;
		}

		/// <summary>
		/// Sends a command to a  system for it to reset all configuration. 
		/// </summary>
		/// <param name="systemId">Index of the system.</param> 
		public void ResetConfiguration(int systemId)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_ResetConfigurationSystem(systemId);

			}
			CheckError(err);
		}

		/// <summary>
		/// Gets the cluster numbers for all possible boards in a device, as an array with length <see cref="Api2.Constants.TPC_MAX_BOARDS"/>. 
		/// </summary>
		public int[] GetClusterNumbers(int deviceIx)
		{
			// Sized to MaxBoards, with one slot per possible board. The array is pinned so the
			// native function can write straight into it through the raw pointer.
			int[] clusterNumbers = new int[MaxBoards];
			GCHandle handle = GCHandle.Alloc(clusterNumbers, GCHandleType.Pinned);

			try
			{
				IntPtr clusterNumbersPtr = handle.AddrOfPinnedObject();
				lock (DllMutex)
				{
					NativeMethods.TPC_GetClusterNumbers(deviceIx, clusterNumbersPtr);
				}
			}
			finally
			{
				handle.Free();
			}

			return clusterNumbers;
		}

		/// <summary>
		/// Sets the cluster numbers for the possible boards in a device. The length must be <see cref="Api2.Constants.TPC_MAX_BOARDS"/>.
		/// </summary>
		/// <param name="deviceIx">Index of the device. </param>
		/// <param name="clusterNumbers">The array with new cluster numbers. </param>
		/// <remarks>Use cluster numbers = 0, for boards that are not used in measurement.</remarks>
		public void SetClusterNumbers(int deviceIx, int[] clusterNumbers)
		{
			// The native call receives only a pointer and no length, so the array length is the
			// only thing keeping it matched to MaxBoards entries.
			if (clusterNumbers.Length != MaxBoards)
			{
				throw new ArgumentException(ResApi2.ClusterNumbersLengthMaxBoards);
			}

			IntPtr clusterNumbersPtr;
			// Pinned for the duration of the native call so the garbage collector cannot move the
			// array while the pointer is in use. The finally block always releases the pin.
			GCHandle handle = GCHandle.Alloc(clusterNumbers, GCHandleType.Pinned);
			try
			{
				clusterNumbersPtr = handle.AddrOfPinnedObject();
				lock (DllMutex)
				{
					NativeMethods.TPC_SetClusterNumbers(deviceIx, clusterNumbersPtr);
				}
			}
			finally
			{
				handle.Free();
			}
		}


		#endregion System definition

		#region Set parameters and attributes

		public void SetParameter(int deviceIx, int boardAddress, int inputNumber, Parameter parameter, double value)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_SetParameter(deviceIx, boardAddress, inputNumber, parameter, value);
			}
			CheckError(err);
		}

		/// <summary>
		/// Each entry is set in its own locked call, and CheckError stops at the first failure.
		/// Entries before that failure stay applied.
		/// </summary>
		public void SetParameters(List<ParameterEntry> parameters)
		{
			ErrorCode err;
			for (int i = 0; i < parameters.Count; i++)
			{
				var p = parameters[i];
				lock (DllMutex)
				{
					// ParameterEntry stores the board as a letter, so subtracting 'A' turns 'B'
					// into board index 1, the same as BoardCharToIndex does apart from case
					// folding.
					err = NativeMethods.TPC_SetParameter(p.DeviceIndex, p.BoardAddress - 'A', p.InputNumber, p.Parameter, p.Value);
				}
				CheckError(err);
			}
		}

		public double GetParameter(int deviceIx, int boardAddress, int inputNumber, Parameter parameter)
		{
			double value;
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_GetParameter(deviceIx, boardAddress, inputNumber, parameter, out value);
			}
			CheckError(err);
			if (err == ErrorCode.NOERROR)
				return value;
			else
				return double.NaN;
		}

		/// <summary>
		/// Probes every Parameter enum value on every input and keeps only the ones the native side
		/// reads back with NOERROR. Values that are unsupported or fail are silently left out
		/// rather than thrown.
		/// </summary>
		public List<ParameterEntry> EnumerateAllParameters(Device device)
		{
			ErrorCode err;
			var a = new List<ParameterEntry>();
			for (int iBoard = 0; iBoard < device.Boards.Count; iBoard++)
			{
				var b = device.Boards[iBoard];
				for (int iInput = 0; iInput < b.Inputs.Count; iInput++)
				{
					foreach (var parameter in Enum.GetValues(typeof(Parameter)))
					{
						var par = (Parameter)parameter;
						// Timebase parameters are skipped here, so the result contains only
						// per-input parameters.
						if (TransPCSystem.IsTimebaseParameter(par))
						{
							continue;  // Do not use this private method to enumerate timebase parameters
						}
						lock (DllMutex)
						{
							double v;
							err = NativeMethods.TPC_GetParameter(device.DeviceId, iBoard, iInput, par, out v);
							if (err == ErrorCode.NOERROR)
							{
								a.Add(new ParameterEntry(device.DeviceIndex, b.BoardAddress, iInput, par, v));
							}
						}//Between every call to native methods the Api should be behind a lock to protect the resources.
					}
				}
			}
			return a;
		}


		/// <summary>
		/// Same probing scheme as EnumerateAllParameters, but it reads values recorded with the
		/// given measurement number through the metadata call.
		/// </summary>
		public List<ParameterEntry> EnumerateAllMetaDataParameters(Device device, int measurementNr)
		{
			ErrorCode err;
			var retVal = new List<ParameterEntry>();
			for (int boardIndex = 0; boardIndex < device.Boards.Count; boardIndex++)
			{
				var board = device.Boards[boardIndex];
				for (int inputIndex = 0; inputIndex < board.Inputs.Count; inputIndex++)
				{
					foreach (var parameter in Enum.GetValues(typeof(Parameter)))
					{
						var par = (Parameter)parameter;
						if (TransPCSystem.IsTimebaseParameter(par))
						{
							continue; // Do not use this private method to enumerate timebase parameters
						}
						lock (DllMutex)
						{
							double v;
                            err = NativeMethods.TPC_GetMetaDataParameter(device.DeviceId, boardIndex, inputIndex, measurementNr, par, out v);
							if (err == ErrorCode.NOERROR)
							{
								retVal.Add(new ParameterEntry(device.DeviceIndex, board.BoardAddress, inputIndex, par, v));
							}
						}
					}
				}
			}
			return retVal;
		}


		public void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value)
		{
		    // A null or empty key, or a null value, returns without a native call or an exception.
		    // An empty value string is still sent.
		    if (String.IsNullOrEmpty(key) || value == null) return;

		    ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_SetAttribute(deviceIx, boardAddress, inputNumber, key, value);
			}
			CheckError(err);
		}

		/// <summary>
		/// Skips entries with no name or a null value, like SetAttribute does. Otherwise it sets
		/// each attribute in its own locked call and stops with an exception at the first failure.
		/// </summary>
		public void SetAttributes(int deviceIx, List<AttributeEntry> attributes)
		{
			for (int i = 0; i < attributes.Count; i++)
			{
				var a = attributes[i];

                if (String.IsNullOrEmpty(a.Name) || a.Value == null) continue;

			    ErrorCode err;
			    lock (DllMutex)
				{
					// AttributeEntry holds a board letter, so subtracting 'A' converts it to the
					// zero-based board index.
					err = NativeMethods.TPC_SetAttribute(deviceIx, a.BoardAddress - 'A', a.InputNumber, a.Name, a.Value);
				}
				CheckError(err);
			}
		}

		/// <summary>
		/// Starts with a 50-character buffer and doubles it while the native side reports
		/// TRUNCATED. The lock is taken separately for each attempt.
		/// </summary>
		public string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key)
		{
			var buffer = new StringBuilder(50);
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_GetAttribute(deviceIx, boardAddress, inputNumber, key, buffer, buffer.Capacity);
			}
			// Capacities run 50, 100, 200 … 102,400. Once capacity passes 100,000 the loop is
			// forced to end with whatever text fit, which is at most 11 retries.
			while (err == ErrorCode.TRUNCATED)
			{
				buffer = new StringBuilder(2 * buffer.Capacity);
				lock (DllMutex)
				{
					err = NativeMethods.TPC_GetAttribute(deviceIx, boardAddress, inputNumber, key, buffer, buffer.Capacity);
				}
				if (buffer.Capacity > 100000) err = ErrorCode.NOERROR;//To break a possible loop
			}
			CheckError(err);
			if (err == ErrorCode.NOERROR)
				return buffer.ToString();
			else
				return null;
		}

		/// <summary>
		/// The native side calls the anonymous delegate once for each attribute, and each call is
		/// forwarded to the caller's callback with board, input, key and value. The caller's
		/// callback runs while DllMutex is held, so it must not block on a thread that needs the
		/// mutex.
		/// </summary>
		public void EnumerateAllAttributes(int deviceIx, AttributeEnumerationCallback callback)
		{
			ErrorCode err;
			lock (DllMutex)
			{
					err = NativeMethods.TPC_GetAllAttributes(deviceIx, delegate(IntPtr userData, int boardAddress, int inputNumber, string key, string value)	
															{
				callback(boardAddress, inputNumber, key, value);
				// The delegate returns true after each forwarded attribute.
				return true;
			}, IntPtr.Zero);
			}
			CheckError(err);
		}

		public AssociatedChannel[] GetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber)
		{
			// 16 boards × 8 inputs = 128 slots. gotBoards goes in as the capacity and comes back
			// as the number of entries filled.
			int count = MaxBoards * MaxInputs;
			var channelsNative = new TPC_AssociatedChannel[count];
			int gotBoards = count;
			ErrorCode err;
			
			var handle = GCHandle.Alloc(channelsNative, GCHandleType.Pinned);
			try
			{
				lock (DllMutex)
				{
					IntPtr channelsPtr = handle.AddrOfPinnedObject();
					err = NativeMethods.TPC_GetAssociatedChannels(deviceIx, boardAddress, inputNumber, channelsPtr, ref gotBoards);
				}
			}
			finally
			{
				handle.Free();
			}
			if (err == ErrorCode.TRUNCATED)
			{
				count *= 2;
				if (count > 65536) err = ErrorCode.NOERROR;
			}
			
			CheckError(err);

			// Only the first gotBoards native entries are converted, and board indices become
			// letters through BoardIndexToChar.
			var channels = new AssociatedChannel[gotBoards];
			for (int i = 0; i < gotBoards; i++)
			{
				channels[i] = ConvertAssociatedChannel(channelsNative[i]);
			}
			return channels;
		}

		/// <summary>
		/// Converts board letters to indices and passes the associations to the native side as a
		/// pinned array plus a count. A null sequence sends a count of 0.
		/// </summary>
		public void SetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, IEnumerable<AssociatedChannel> associations)
		{
			ErrorCode err;
			if (associations == null)
			{
				// Pinning a single default struct gives the native call a pointer to real memory
				// even though the count passed is 0.
				var handle1 = GCHandle.Alloc(default(TPC_AssociatedChannel), GCHandleType.Pinned);
				try
				{
					IntPtr chPtr = handle1.AddrOfPinnedObject();
					lock (DllMutex)
					{
						err = NativeMethods.TPC_SetAssociatedChannels(deviceIx, boardAddress, inputNumber, chPtr, 0);
					}
				}
				finally
				{
					handle1.Free();
				}
			}
			else
			{

				TPC_AssociatedChannel[] a;
				// A collection's Count lets the array be sized up front. Any other sequence is
				// buffered through a list first.
				var c = associations as ICollection<AssociatedChannel>;
				if (c != null)
				{
					a = new TPC_AssociatedChannel[c.Count];
					int i = 0;
					foreach (var aa in associations)
					{
						var o = new TPC_AssociatedChannel(BoardCharToIndex(aa.BoardAddress), aa.InputNumber);
						a[i] = o;
						i++;
					}
				}
				else
				{
					var l = new List<TPC_AssociatedChannel>();
					foreach (var aa in associations)
					{
						var o = new TPC_AssociatedChannel(BoardCharToIndex(aa.BoardAddress), aa.InputNumber);
						l.Add(o);
					}
					a = l.ToArray();
				}
				// An empty input is replaced by a one-element placeholder so the pinned pointer
				// refers to actual storage. The count passed below is still a.Length, so 0 entries
				// are sent.
				TPC_AssociatedChannel[] channelsArray = a.Length == 0 ? new TPC_AssociatedChannel[1] : a;

				IntPtr channelsPtr;
				var channelsHandle = GCHandle.Alloc(channelsArray, GCHandleType.Pinned);
				try
				{
					channelsPtr = channelsHandle.AddrOfPinnedObject();
					lock (DllMutex)
					{
						err = NativeMethods.TPC_SetAssociatedChannels(deviceIx, boardAddress, inputNumber, channelsPtr, a.Length);
					}
				}
				finally
				{
					channelsHandle.Free();
				}
			}

			CheckError(err);
		}

		#endregion Set attributes

		#region Set / Commit

		/// <summary>
		/// BeginSet, EndSet and CancelSet are thin per-system wrappers. Each throws through
		/// CheckError if the native call fails.
		/// </summary>
		public void BeginSet(int systemId)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_BeginSetSystem(systemId);
			}
			CheckError(err);
		}

		public void EndSet(int systemId)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_EndSetSystem(systemId);
			}
			CheckError(err);
		}

		public void CancelSet(int systemId)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_CancelSetSystem(systemId);
			}
			CheckError(err);
		}

		#endregion

		#region Commands

		/// <summary>
		/// The error code is also handed back through the out parameter. Any failure is thrown by
		/// CheckError before the method returns.
		/// </summary>
		public bool ExecuteSystemCommand(int systemId, TPC_SystemCommand command, out ErrorCode err)
		{
			lock (DllMutex)
			{
				err = NativeMethods.TPC_ExecuteSystemCommandSystem(systemId, command);
			}
			CheckError(err);
			if (err == ErrorCode.NOERROR)
				return true;
			return false;
		}

		public void StartCalibration(int deviceIx)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_StartCalibration(deviceIx);
			}
			CheckError(err);
		}

		public void SolrilorStartCalibration(int deviceIx, int command)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_Solrilor_StartCalibration(deviceIx, command);
			}
			CheckError(err);
		}

		#endregion Commands

		#region Raw Access

		public void WriteDevice(int deviceIx, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_WriteDev(deviceIx, boardAddress, type, count, data, aux1, aux2);
			}
			CheckError(err);
		}

		/// <summary>
		/// Marshal.SizeOf supplies the byte count for the typed overload. Pinning boxes data, so
		/// the native side reads a copy, and GCHandle.Alloc with Pinned throws ArgumentException
		/// for non-blittable types.
		/// </summary>
		public void WriteDevice<T>(int deviceIx, int boardAddress, int type, T data, uint aux1 = 0, uint aux2 = 0)
		{
			int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
			var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				IntPtr ptr = handle.AddrOfPinnedObject();
				WriteDevice(deviceIx, boardAddress, type, (uint)size, ptr, aux1, aux2);
			}
			finally
			{
				handle.Free();
			}
		}

		public void ReadDevice(int deviceIx, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_ReadDev(deviceIx, boardAddress, type, count, data, aux1, aux2);
			}
			CheckError(err);
		}

		/// <summary>
		/// The value is boxed and pinned, and the native read fills that box. Copying handle.Target
		/// back into data before the handle is freed is what delivers the result, since writes to
		/// the box do not reach the caller's variable on their own.
		/// </summary>
		public void ReadDevice<T>(int deviceIx, int boardAddress, int type, ref T data, uint aux1 = 0, uint aux2 = 0)
		{
			int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
			var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				IntPtr ptr = handle.AddrOfPinnedObject();
				ReadDevice(deviceIx, boardAddress, type, (uint)size, ptr, aux1, aux2);
				data = (T)handle.Target;
			}
			finally
			{
				handle.Free();
			}
		}

		/// <summary>
		/// The same pinned array is used both to send and to receive, with its full length as the
		/// transfer count, so its contents may be overwritten by the call.
		/// </summary>
		public void ReadWriteTwi(int deviceIx, int boardAddress, int amplifier, byte[] data)
		{
			ErrorCode err;
			int count = data.Length;
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				IntPtr ptr = handle.AddrOfPinnedObject();
				lock (DllMutex)
				{
					err = NativeMethods.TPC_ReadWriteTwi(deviceIx, boardAddress, amplifier, count, ptr);
				}
			}
			finally
			{
				handle.Free();
			}
			CheckError(err);
		}

		#endregion RawAcccess

		#region Status Readout

		/// <summary>
		/// Reads the device status into an unmanaged block sized by Marshal.SizeOf of the native
		/// struct. The block is converted by MarshalDeviceStatus and always freed afterwards.
		/// </summary>
		public RawDeviceStatus GetDeviceStatus(int deviceIx)
		{
			ErrorCode err;
		    RawDeviceStatus status;
            int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(TPC_DeviceStatus));
            IntPtr ptr = Marshal.AllocCoTaskMem(size);
            if (ptr == IntPtr.Zero)
            {
                throw new OutOfMemoryException();
            }

            try
		    {
		        //network connection issues may result in long blocking call
		        lock (DllMutex)
		        {
		            err = NativeMethods.TPC_GetDeviceStatus(deviceIx, ptr, size);
		        }


                if (err == ErrorCode.NOERROR)
		        {
		            status = MarshalDeviceStatus(ptr);
		        }
		        else
		        {
		            // Gives status a value with arrays of MaxBoards length on the error path,
		            // ahead of the CheckError that follows.
		            status = new RawDeviceStatus
		                             {
		                                 Boards = new RawDeviceStatus.BoardStatus[MaxBoards],
		                                 ClusterNumbers = new int[MaxBoards],
		                                 OperationModes = new OperationModeBits[MaxBoards]
		                             };
		        }
		    }
		    finally
		    {
		        Marshal.FreeCoTaskMem(ptr);
		    }


			CheckError(err);
			return status;
		}

		#endregion Status Readout

		#region Metadata

		/// <summary>
		/// Fills the native struct by reference and passes its marshalled size, then copies the
		/// fields into a managed YMetaData.
		/// </summary>
		public YMetaData GetYMetaData(int deviceIx, int boardAddress, int inputNumber, int measurementNumber)
		{
			var metaDataNative = new TPC_YMetaData();
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_GetYMetaData(deviceIx, boardAddress, inputNumber, measurementNumber, ref metaDataNative, Marshal.SizeOf(typeof(TPC_YMetaData)));
			}
			CheckError(err);
			if (err == ErrorCode.NOERROR)
			{
				return ConvertYMetaData(metaDataNative);
			}
			return null;
		}

		public double GetMetaDataParameter(int deviceIx, int boardAddress, int inputNumber, int measurementNumber, Parameter parameter)
		{
			double value;
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_GetMetaDataParameter(deviceIx, boardAddress, inputNumber, measurementNumber, parameter, out value);
			}
			CheckError(err);
			if (err == ErrorCode.NOERROR)
				return value;
			else
				return double.NaN;
		}

		/// <summary>
		/// Uses the same buffer-doubling scheme and 100,000-character cap as GetAttribute, applied
		/// to attributes stored with a measurement.
		/// </summary>
		public string GetMetaDataAttribute(int deviceIx, int boardAddress, int inputNumber, string key, int measurementNumber)
		{
			var buffer = new StringBuilder(50);
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_GetMetaDataAttribute(deviceIx, boardAddress, inputNumber, measurementNumber, key, buffer, buffer.Capacity);
			}
			while (err == ErrorCode.TRUNCATED)
			{
				buffer = new StringBuilder(2 * buffer.Capacity);
				lock (DllMutex)
				{
					err = NativeMethods.TPC_GetMetaDataAttribute(deviceIx, boardAddress, inputNumber, measurementNumber, key, buffer, buffer.Capacity);
				}
				if (buffer.Capacity > 100000) err = ErrorCode.NOERROR;//To break a possible loop
			}
			CheckError(err);
			if (err == ErrorCode.NOERROR)
				return buffer.ToString();
			else
				return null;
		}

		/// <summary>
		/// Like EnumerateAllAttributes but for a recorded measurement. The caller's callback runs
		/// while DllMutex is held.
		/// </summary>
		public void EnumerateAllMetaDataAttributes(int deviceIx, int measurementNumber, AttributeEnumerationCallback callback)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_GetAllMetaDataAttributes(deviceIx, measurementNumber, delegate(IntPtr userData, int boardAddress, int inputNumber, string key, string value)															{
					callback(boardAddress, inputNumber, key, value);
					return true;
				}, IntPtr.Zero);
			}
			CheckError(err);
		}

		/// <summary>
		/// Uses the same 128-slot pinned buffer and in/out count as GetAssociatedChannels, applied
		/// to a recorded measurement.
		/// </summary>
		public AssociatedChannel[] GetMetaDataAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, int measurementNumber)
		{

			int count = MaxBoards * MaxInputs;
			var channelsNative = new TPC_AssociatedChannel[count];
			int gotBoards = count;
			ErrorCode err;
			var handle = GCHandle.Alloc(channelsNative, GCHandleType.Pinned);
			try
			{
				lock (DllMutex)
				{
					IntPtr channelsPtr = handle.AddrOfPinnedObject();
					err = NativeMethods.TPC_GetMetaDataAssociatedChannels(deviceIx, boardAddress, inputNumber, measurementNumber, channelsPtr, ref gotBoards);
				}
			}
			finally
			{
				handle.Free();
			}
			if (err == ErrorCode.TRUNCATED)
			{
				count *= 2;
				if (count > 65536) err = ErrorCode.NOERROR;
			}

			CheckError(err);

			var channels = new AssociatedChannel[gotBoards];
			for (int i = 0; i < gotBoards; i++)
			{
				channels[i] = ConvertAssociatedChannel(channelsNative[i]);
			}
			return channels;
		}

		public TMetaData GetTMetaData(int deviceIx, int boardAddress, int blockNumber, int measurementNumber)
		{
			TPC_TMetaData metaDataNative = new TPC_TMetaData();
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_GetTMetaData(deviceIx, boardAddress, blockNumber, measurementNumber, ref metaDataNative, Marshal.SizeOf(typeof(TPC_TMetaData)));
			}
			CheckError(err);
			var retVal = ConvertTMetaData(metaDataNative);
			// The block number is stamped onto the result from the argument.
			retVal.InternalBlockNr = blockNumber;
			return retVal;
		}

		/// <summary>
		/// Gets time metadata for the specified blocks. All blocks must be within the specified measurement. Blocks are numbered from 0.
		/// </summary>
		public TMetaData[] GetTMetaData(int deviceIx, int boardAddress, int firstBlockNumber, int lastBlockNumber, int measurementNumber)
		{
			int itemSize = Marshal.SizeOf(typeof(TPC_TMetaData));
			// The range is inclusive. For example, blocks 3 to 5 give 3 items and a buffer of 3 ×
			// itemSize bytes.
			int numItems = lastBlockNumber - firstBlockNumber + 1;
			//Allocate memory.
			IntPtr resultBuffer = Marshal.AllocHGlobal(itemSize * numItems);
			//Get the info.
			ErrorCode ec;
			lock (DllMutex)
			{
				ec = NativeMethods.TPC_GetAllTMetaData(deviceIx, boardAddress, firstBlockNumber, lastBlockNumber, measurementNumber, resultBuffer, itemSize * numItems);
			}
			CheckError(ec);
			//Get structs
			var getItem = new IntPtr(resultBuffer.ToInt64());

			var result = new TMetaData[numItems];
			// Walks the unmanaged buffer one struct at a time, advancing the pointer by itemSize.
			// Each result is numbered firstBlockNumber + i.
			for (int i = 0; i < numItems; i++)
			{
				var tpcMetaData = (TPC_TMetaData)Marshal.PtrToStructure(getItem, typeof(TPC_TMetaData));
				result[i] = ConvertTMetaData(tpcMetaData);
				result[i].InternalBlockNr = firstBlockNumber + i;
				getItem = new IntPtr(getItem.ToInt64() + itemSize);
			}
			Marshal.FreeHGlobal(resultBuffer);
			return result;
		}

		#endregion Metadata

		#region Data access

		/// <summary>
		/// Allocates dataLength doubles and pins them so the native side writes the samples
		/// directly into the returned array.
		/// </summary>
		public double[] GetData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength)
		{
			ErrorCode err;
			var retVal = new double[dataLength];
			var handle = GCHandle.Alloc(retVal, GCHandleType.Pinned);
			try
			{
				IntPtr buffPtr = handle.AddrOfPinnedObject();
				lock (DllMutex)
				{
					err = NativeMethods.TPC_GetData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, (ulong)dataStart, dataLength, buffPtr);
				}
			}
			finally
			{
				handle.Free();
			}
			CheckError(err);
			return retVal;
		}

		public double[] GetMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength)
		{
			// Clearing the low bit rounds down to an even count, because results come in pairs.
			// For example, 7 becomes 6, which is 3 pairs.
			resultLength = resultLength & ~1;
			// Each pair needs at least one source sample. With resultLength 6 and dataLength 2, 3
			// > 2 throws.
			if (resultLength / 2 > dataLength)
			{
				throw new ArgumentException(ResApi2.ResultLengthCannotBeGreaterThanSourceDataLength, "resultLength");
			}
			ErrorCode err;
			var retVal = new double[resultLength];
			var handle = GCHandle.Alloc(retVal, GCHandleType.Pinned);
			try
			{
				IntPtr buffPtr = handle.AddrOfPinnedObject();
				lock (DllMutex)
				{
					err = NativeMethods.TPC_GetMinMaxData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, (ulong)dataStart, (ulong)dataLength, resultLength, buffPtr);
				}
			}
			finally
			{
				handle.Free();
			}
			CheckError(err);
			return retVal;
		}

		/// <summary>
		/// Same as GetData but returns the unscaled integer samples.
		/// </summary>
		public int[] GetRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength)
		{
			ErrorCode err;
			var retVal = new int[dataLength];
			var handle = GCHandle.Alloc(retVal, GCHandleType.Pinned);
			try
			{
				IntPtr buffPtr = handle.AddrOfPinnedObject();
				lock (DllMutex)
				{
					err = NativeMethods.TPC_GetRawData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, (ulong)dataStart, dataLength, buffPtr);
				}
			}
			finally
			{
				handle.Free();
			}
			CheckError(err);
			return retVal;
		}

		public int[] GetMinMaxRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength)
		{
			// Rounded down to an even count and checked against dataLength exactly as in
			// GetMinMaxData.
			resultLength = resultLength & ~1;

			if (resultLength / 2 > dataLength)
			{
				throw new ArgumentException(ResApi2.ResultLengthCannotBeGreaterThanSourceDataLength, "resultLength");
			}
			ErrorCode err;
			var retVal = new int[resultLength];
			var handle = GCHandle.Alloc(retVal, GCHandleType.Pinned);
			try
			{
				IntPtr buffPtr = handle.AddrOfPinnedObject();
				lock (DllMutex)
				{
					err = NativeMethods.TPC_GetRawMinMaxData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, (ulong)dataStart, (ulong)dataLength, resultLength, buffPtr);
				}
			}
			finally
			{
				handle.Free();
			}
			CheckError(err);
			return retVal;
		}

		/// <summary>
		/// Runs the whole batch under one lock so no other native call can slip in between
		/// registering, processing and cancelling the deferred requests. The requests sequence is
		/// enumerated several times, so it must yield the same request objects on each pass.
		/// </summary>
		public void ProcessDataRequests(int systemId, IEnumerable<AbstractDataRequest> requests, int measurementNumber)
		{
			lock (DllMutex)
			{
				//Start fresh
				NativeMethods.TPC_CancelDeferredDataRequestsSystem(systemId);
				foreach (var request in requests)
				{
					// Every request gets its data array before any pointers are taken.
					request.AllocateDataArray();
				}
				try
				{
					//Add the requests
					foreach (var request in requests)
					{
						IntPtr dataPtr;
						IntPtr tagPtr;
						// Provides pointers to the request's data and tag, which the native side
						// keeps until processing.
						request.LockData(out dataPtr, out tagPtr);
						ErrorCode err;
						// The request's concrete type chooses the native call: min/max or plain,
						// scaled or raw. Unknown types get ILLEGAL_REQUEST_TYPE.
						if (request is EnvelopeDataRequest)
						{
							err = NativeMethods.TPC_DeferredGetMinMaxData(request.DeviceIx, request.BoardAddress, request.InputNumber, request.BlockNumber, (ulong)request.DataStart, (ulong)request.DataLength, request.ResultLength, dataPtr, tagPtr);
						}
						else if (request is UserDefinedDataRequest)
						{
							err = NativeMethods.TPC_DeferredGetData(request.DeviceIx, request.BoardAddress, request.InputNumber, request.BlockNumber, (ulong)request.DataStart, (int)request.DataLength, dataPtr, tagPtr);
						}
						else if (request is EnvelopeRawDataRequest)
						{
							err = NativeMethods.TPC_DeferredGetRawMinMaxData(request.DeviceIx, request.BoardAddress, request.InputNumber, request.BlockNumber, (ulong)request.DataStart, (ulong)request.DataLength, request.ResultLength, dataPtr, tagPtr);
						}
						else if (request is RawDataRequest)
						{
							err = NativeMethods.TPC_DeferredGetRawData(request.DeviceIx, request.BoardAddress, request.InputNumber, request.BlockNumber, (ulong)request.DataStart, (int)request.DataLength, dataPtr, tagPtr);
						}
						else
						{
							err = ErrorCode.ILLEGAL_REQUEST_TYPE;
						}
						// A request that fails to register is unlocked and marked with its own
						// error. The rest of the batch still goes ahead.
						if (err != ErrorCode.NOERROR)
						{
							request.UnlockData();
							request.SetError(err);
						}
					}
					//Do the requests
					ErrorCode reqErr = NativeMethods.TPC_ProcessDeferredDataRequestsSystem(systemId, measurementNumber);
					// A failure of the whole processing call overwrites every request's error with
					// that code before CheckError throws.
					if (reqErr != ErrorCode.NOERROR)
					{
						//Mark all requests as unsuccessful since the request itself failed
						//Note, a request may fail due to some other problem in the device, eg. dataStart beyond data storage
						foreach (var request in requests)
						{
							request.SetError(reqErr);
						}
					}
					CheckError(reqErr);
				}
				finally
				{
					//Finally, clean up
					NativeMethods.TPC_CancelDeferredDataRequestsSystem(systemId);
					foreach (var request in requests)
					{
						request.UnlockData();
					}
				}
			}
		}

		/// <summary>
		/// The text is copied into a StringBuilder sized to its length and passed with that length.
		/// Whatever the buffer holds after the call is returned.
		/// </summary>
		public string LoadAutosequence(int deviceIdx, string text)
		{
			var buffer = new StringBuilder(text.Length);
			buffer.Append(text);
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_LoadAutosequence(deviceIdx, buffer, buffer.Length);
			}
			CheckError(err);
			return buffer.ToString();
		}

		public string GetAutosequence(int deviceIdx)
		{
			// Fixed 4000-character buffer. Any non-NOERROR result, including TRUNCATED, throws
			// through CheckError.
			var buffer = new StringBuilder(4000);
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_GetAutoSequence(deviceIdx, buffer, buffer.Capacity);
			}
			CheckError(err);
			return buffer.ToString();
		}

		public void StartAutosequence(int deviceIdx)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_StartAutoSequence(deviceIdx);
			}
			CheckError(err);
		}

		public void StopAutosequence(int deviceIdx)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_StopAutoSequence(deviceIdx);
			}
			CheckError(err);
		}

		public void SetTrigger(int deviceIx, int boardAddress, int inputNumber, TPC_EasyTriggerMode mode, TPC_EasyTriggerComperatorMode comp, TPC_EasyTriggerFlags flags, double level, double hysteresis, int time, int time2)
		{
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_SetTrigger(deviceIx, boardAddress, inputNumber, mode, comp, flags, level, hysteresis, time, time2);
			}
			CheckError(err);
		}

		/// <summary>
		/// All out values are set to defaults first because they are passed by ref to the native
		/// call. C# requires out parameters to be assigned before that.
		/// </summary>
		public void GetTrigger(int deviceIx, int boardAddress, int inputNumber, out TPC_EasyTriggerMode mode, out TPC_EasyTriggerComperatorMode compMode, out TPC_EasyTriggerFlags flags,
						out double level, out double hysteresis, out int time, out int time2)
		{
			mode = default(TPC_EasyTriggerMode);
			compMode = default(TPC_EasyTriggerComperatorMode);
			flags = default(TPC_EasyTriggerFlags);
			level = 0;
			hysteresis = 0;
			time = 0;
			time2 = 0;
			ErrorCode err;
			lock (DllMutex)
			{
				err = NativeMethods.TPC_GetTrigger(deviceIx, boardAddress, inputNumber, ref mode, ref compMode, ref flags, ref level, ref hysteresis, ref time, ref time2);
			}
			CheckError(err);
		}


		#endregion Data access

		#region Misc


		/// <summary>
		/// Every code other than NOERROR, including TRUNCATED, becomes a TransPCException. Callers
		/// that want to treat a code differently test it before calling this.
		/// </summary>
		private void CheckError(ErrorCode err)
		{
			if (err != ErrorCode.NOERROR)
			{
				throw new TransPCException(err);
			}
		}

		private string FetchUrl(int systemId, int index)
		{
			ErrorCode err;
			// Tries a 200-character buffer first and retries once with 2000 if the URL was
			// truncated. Both calls run under the same lock.
			var buf = new StringBuilder(200);
			lock (DllMutex)
			{
				err = NativeMethods.TPC_GetDeviceUrlSystem(systemId, index, buf, buf.Capacity);
				if (err == ErrorCode.TRUNCATED)
				{
					buf = new StringBuilder(2000);
					err = NativeMethods.TPC_GetDeviceUrlSystem(systemId, index, buf, buf.Capacity);
				}
			}
			CheckError(err);
			return buf.ToString();
		}

		/// <summary>
		/// Couples the delegate passed to native code with a weak reference to the system, so
		/// registering a status callback does not keep the TransPCSystem alive.
		/// </summary>
		private class CallbackHolder
		{
			/// <summary>
			/// The delegate is created once and stored in a field. The native side holds only a
			/// function pointer, so this field, kept reachable through the static dictionary, is
			/// what keeps the delegate from being collected while still registered.
			/// </summary>
			private readonly TPC_StatusCallbackFunc _callback;
			public TPC_StatusCallbackFunc Callback { get { return _callback;} }

			private readonly WeakReference _SystemRef;

			public CallbackHolder(TransPCSystem system)
			{
				_SystemRef = new WeakReference(system);
				_callback = Call;
			}

			/// <summary>
			/// Called from native code with a pointer to a device status struct. The struct is
			/// converted and forwarded only while the system is still alive, and otherwise the
			/// notification is dropped.
			/// </summary>
			private void Call(IntPtr UserData, int DeviceIndex, IntPtr NativeStatus)
			{
				//Check of system is still alive else do nothing
				if (_SystemRef.IsAlive)
				{
					var status = MarshalDeviceStatus(NativeStatus);
					var system = (TransPCSystem)_SystemRef.Target;
					system.StatusChangedCallback(DeviceIndex, status);
				}
			}
		}
		/// <summary>
		/// Keyed by system id, so registering again for the same id replaces and releases the
		/// previous holder.
		/// </summary>
		private static Dictionary<int, CallbackHolder> callbacks = new Dictionary<int, CallbackHolder>();

		/// <summary>
		/// Registers the holder's delegate natively, then stores the holder so it stays reachable
		/// as long as the registration lasts.
		/// </summary>
		public void SetStatusCallback(TransPCSystem system)
		{
			int systemId = system.SystemId;
			//Create the object that contains the callback params and holds a weak ref to the system.
			var hh = new CallbackHolder(system);
			lock (DllMutex)
			{
				//Function does not seem to copy the object so we store a reference to it
				NativeMethods.TPC_SetStatusCallbackSystem(systemId, hh.Callback, IntPtr.Zero);
			}
			//Store the object so the callback is not Garbage collected.
			callbacks[systemId] = hh;
		}

		/// <summary>
		/// Passes null to the native side before dropping the holder, so native code no longer has
		/// the delegate when it becomes collectable.
		/// </summary>
		public void ClearStatusCallback(int SystemId)
		{
			lock (DllMutex)
			{
				NativeMethods.TPC_SetStatusCallbackSystem(SystemId, null, IntPtr.Zero);
			}
			callbacks.Remove(SystemId);
		}

		#endregion Misc



		/// <summary>
		/// Returns DateTime.MinValue for any field outside calendar ranges. Day 30 of month 2
		/// passes the checks, but the constructor throws ArgumentOutOfRangeException, which the
		/// catch also maps to MinValue.
		/// </summary>
		private static DateTime ConvertDateTime(TPC_DateTime dateTime)
		{
			try
			{
				if (dateTime.year <= 0 || dateTime.month <= 0 || dateTime.month > 12 || dateTime.day <= 0 || dateTime.day > 31)
					return DateTime.MinValue;
				if (dateTime.hour < 0 || dateTime.hour > 23 || dateTime.minute < 0 || dateTime.minute > 59 || dateTime.second < 0 || dateTime.second > 59)
				{
					return DateTime.MinValue;
				}
				return new DateTime(dateTime.year, dateTime.month, dateTime.day, dateTime.hour, dateTime.minute, dateTime.second, dateTime.milliSecond, DateTimeKind.Local);
			}
			catch (ArgumentOutOfRangeException)
			{
				return DateTime.MinValue;
			}
		}

	    /// <summary>
	    /// Converts the native zero-based board index back to a letter, for example 0 to 'A'.
	    /// </summary>
	    private static AssociatedChannel ConvertAssociatedChannel(TPC_AssociatedChannel a)
		{
			return new AssociatedChannel(BoardIndexToChar(a.BoardAddress), a.InputNumber);
		}

		/// <summary>
		/// A field-by-field copy. Versions are decoded by ConvertVersion and calibration dates by
		/// ConvertDateTime, so invalid dates arrive as MinValue.
		/// </summary>
		internal static BoardHardwareDescription ConvertBoardInfo(TPC_BoardInfo boardInfo)
		{
			var retVal = new BoardHardwareDescription();
			retVal.BoardClass = boardInfo.boardClass;
			retVal.HardwareVersion = ConvertVersion(boardInfo.hardwareVersion);
			retVal.SerialNr = boardInfo.serialNr;
			retVal.DriverVersion = ConvertVersion(boardInfo.driverVersion);
			retVal.FirmwareVersion = ConvertVersion(boardInfo.firmwareVersion);
			retVal.NumberOfInputs = boardInfo.numberOfInputs;
			retVal.MaxMemory = boardInfo.maxMemory;
			// The native max speed is narrowed to int by an explicit cast.
			retVal.MaxSpeed = (int)boardInfo.maxSpeed;
			retVal.OperationModeOptions = boardInfo.operationModeOptions;
			retVal.AverageOptions = boardInfo.averageOptions;
			retVal.TriggerOptions = boardInfo.triggerOptions;
			retVal.LastFactoryCalibration = ConvertDateTime(boardInfo.lastFactoryCalibration);
			retVal.LastUserCalibration = ConvertDateTime(boardInfo.lastUserCalibration);
			return retVal;
		}



		internal static InputHardwareDescription ConvertInputInfo(TPC_InputInfo inputInfo)
		{
			var retVal = new InputHardwareDescription();
			retVal.InputClass = inputInfo.inputClass;
			retVal.HardwareVersion = ConvertVersion(inputInfo.hardwareVersion);
			retVal.MaxAdcSpeed = inputInfo.maxAdcSpeed;
			retVal.AdcResolution = inputInfo.adcResolution;
			retVal.MaxMarkerMask = inputInfo.maxMarkerMask;
			retVal.OffsetOptions = inputInfo.offsetOptions;
			retVal.FilterOptions = inputInfo.filterOptions;
			retVal.DiffOptions = inputInfo.diffOptions;
			retVal.InputCouplingOptions = inputInfo.inputCouplingOptions;
			retVal.InputRanges = inputInfo.inputRanges;
			return retVal;
		}

		/// <summary>
		/// Decodes a decimal-packed version: major is the value divided by 10000, minor is the
		/// hundreds pair, build is the last two digits. For example, 20517 gives 2.5.17.
		/// </summary>
		public static Version ConvertVersion(int version)
		{
			return new Version(version / 10000, (version / 100) % 100, version % 100);
		}

		/// <summary>
		/// A direct field copy from the native struct into a managed YMetaData.
		/// </summary>
		private static YMetaData ConvertYMetaData(TPC_YMetaData metaData)
		{
			var retVal = new YMetaData();
			retVal.InputActive = metaData.inputActive;
			retVal.AnalogMask = metaData.analogMask;
			retVal.MarkerMask = metaData.markerMask;
			retVal.NumberOfMarkerBits = metaData.numberOfMarkerBits;
			retVal.ResolutionInBits = metaData.resolutionInBits;
			retVal.BytesPerSample = metaData.bytesPerSample;
			retVal.BinToVoltFactor = metaData.binToVoltFactor;
			retVal.BinToVoltConstant = metaData.binToVoltConstant;
			retVal.BinToPhysicalFactor = metaData.binToPhysicalFactor;
			retVal.BinToPhysicalConstant = metaData.binToPhysicalConstant;
			retVal.VoltToPhysicalFactor = metaData.voltToPhysicalFactor;
			retVal.VoltToPhysicalConstant = metaData.voltToPhysicalConstant;
			return retVal;
		}

		private static TMetaData ConvertTMetaData(TPC_TMetaData metaData)
		{
			var retVal = new TMetaData();
			retVal.IsGrowing = metaData.growing;
			retVal.TimeBaseSource = metaData.timeBaseSource;
			retVal.SampleRateHertz = metaData.sampleRate;
			retVal.ExternalClockDivisor = metaData.externalClockDivisor;
			retVal.StartTime = ConvertDateTime(metaData.startTime);
			// The native value is scaled by 1e-12 to fill TriggerTimeSeconds, so 2,500,000 becomes
			// 2.5e-6.
			retVal.TriggerTimeSeconds = metaData.triggerTime * 1e-12;
			retVal.TriggerSample = metaData.triggerSample;
			retVal.BlockLength = metaData.blockLength;
			retVal.StopTriggerSample = metaData.stopTriggerSample;
			retVal.IsEcrSingleChannel = metaData.singleChannel;
			retVal.EcrBoardAddress = metaData.boardAddress;
			retVal.EcrInputNumber = metaData.inputNumber;
			return retVal;
		}

		/// <summary>
		/// Copies the unmanaged block into a managed struct. The caller still owns and frees ptr.
		/// </summary>
		private static TPC_DeviceInfo MarshalDeviceInfo(IntPtr ptr)
		{
                return (TPC_DeviceInfo)Marshal.PtrToStructure(ptr, typeof(TPC_DeviceInfo));
		}

		/// <summary>
		/// Also used by CallbackHolder.Call on the pointer handed to the status callback, and it
		/// only reads from that memory.
		/// </summary>
		private static RawDeviceStatus MarshalDeviceStatus(IntPtr ptr)
		{
            TPC_DeviceStatus status = (TPC_DeviceStatus)Marshal.PtrToStructure(ptr, typeof(TPC_DeviceStatus));
                RawDeviceStatus result = TPC_Converter.ToRawDeviceStatus(status);

			return result;
		}


		#region Unused methods
		/// <summary>
		/// Including an empty method after each <see cref="SetParameter"/> is needed for VIs to link properly.
		/// </summary>
		public void ConnectorChanging() { }

		/// <summary>
		/// Including an empty method after each to <see cref="SetParameter"/> is needed for VIs to link properly.
		/// </summary>
		public void InitializeConnector()
		{
		}

		/// <summary>
		/// So far it returns no lock.
		/// </summary>
		public VhmLockInfo GetLockInfo()
		{
			// Always reports that the connector is not locked and that this caller holds the lock.
			// The password hash field is set to an empty string.
			var lockInfo = new VhmLockInfo();
			lockInfo.IsLocked = false;
			lockInfo.HasLock = true;
			lockInfo.MD5Password = "";
			return lockInfo;
		}
		/// <summary>
		/// So far it does Nothing.
		/// </summary>
		public void Unlock()
		{
		}
		/// <summary>
		/// So far it does Nothing.
		/// </summary>
		public void Lock()
		{
		}
		/// <summary>
		/// So far it does Nothing.
		/// </summary>
		public void SetPassword(string password)
		{
		}
		#endregion
	}
}
