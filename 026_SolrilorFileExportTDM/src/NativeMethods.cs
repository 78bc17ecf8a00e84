using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;

namespace Solrilor.FileExport.TDM {
  /// <summary>
  /// Wraps one TDM file holding a single channel group. Channel IDs handed out are indexes into
  /// _cHandles.
  /// </summary>
  class TDMFile {

    public const string DDC_FILE_TYPE_TDM = "TDM";
    public const string DDC_FILE_TYPE_TDM_STREAMING = "TDMS";

    public const String DDC_FILE_NAME = "name";
    public const string DDC_FILE_DESCRIPTION = "description";
    public const string DDC_FILE_TITLE = "title";
    public const string DDC_FILE_AUTHOR = "author";
    public const String DDC_FILE_DATETIME = "datetime";

    public const String DDC_CHANNELGROUP_NAME = "name";
    public const string DDC_CHANNELGROUP_DESCRIPTION = "description";

    public const String DDC_CHANNEL_NAME = "name";
    public const string DDC_CHANNEL_DESCRIPTION = "description";
    public const string DDC_CHANNEL_UNIT_STRING = "unit_string";
    public const string DDC_CHANNEL_MINIMUM = "minimum";
    public const string DDC_CHANNEL_MAXIMUM = "maximum";

    private string _filePath;
    private IntPtr _fileHandle;
    private IntPtr _cgHandle;
    private List< IntPtr > _cHandles = new List< IntPtr >();

    #region NativeMethods

    /// <summary>
    /// This is a relative path, so the library is looked up in a tdmexport subfolder through the
    /// normal DLL search.
    /// </summary>
    private const string dllName = "tdmexport\\nilibddc.dll";

    /// <summary>
    /// Signatures must match the native exports exactly. With no CharSet given, strings are
    /// marshalled as ANSI.
    /// </summary>
    private class NativeMethods {

      [DllImport(dllName)]
      public static extern DDCError DDC_CreateFile(
        string filePath, // String filePath,
        string fileType, // String fileType, options: DDC_FILE_TYPE_TDM, DDC_FILE_TYPE_TDM_STREAMING
        string name, // String name,
        string description, // String description,
        string title, // String title,
        string author, // String author,
        out IntPtr fileHandle
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_AddChannelGroup(
        IntPtr fileHandle, // SizedPtrIn fileHandle,
        String name, // String name,
        string description, // String description,
        out IntPtr channelGroupHandle
      );

      /// <summary>
      /// dataType selects the element type that later data calls must match.
      /// </summary>
      [DllImport(dllName)]
      public static extern DDCError DDC_AddChannel(
        IntPtr channelGroupHandle, // SizedPtrIn channelGroupHandle,
        DDCDataType dataType, // unsigned32 dataType,  // DDC_Double or DDC_Sgl possible
        string name, // String name,
        string description, // String description,
        string unit, // String unit,
        out IntPtr channelHandle // SizedPtrOut channelHandle
      );


      [DllImport(dllName)]
      public static extern DDCError DDC_SaveFile(
        IntPtr fileHandle // SizedPtrIn fileHandle
      );
      [DllImport(dllName)]
      public static extern DDCError DDC_CloseFile(
        IntPtr fileHandle // SizedPtrIn fileHandle,
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_OpenFileEx(
        string filePath,                        // String filePath,
        string fileType,                        // String fileType,
        Int32  readOnly,                        // int32 readOnly
        out IntPtr fileHandle                   // SizedPtrOut fileHandle
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_RemoveChannelGroup(
        IntPtr channelGroupHandle                         // SizedPtrIn channelGroupHandle
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_CloseChannelGroup(
        IntPtr channelGroupHandle                         // SizedPtrIn channelGroupHandle
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_RemoveChannel(
        IntPtr channelHandle                         // SizedPtrIn channelHandle
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_CloseChannel(
        IntPtr channelHandle                         // SizedPtrIn channelHandle
      );

      /// <summary>
      /// The array is passed as a pointer to its first element. nValues must not exceed the array
      /// length.
      /// </summary>
      [DllImport(dllName)]
      public static extern DDCError DDC_SetDataValues(
        IntPtr channelHandle, // SizedPtrIn channelHandle
        [In] [MarshalAs(UnmanagedType.LPArray)] double[] values, // Number values
        uint nValues // unsigned32 nValues
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_AppendDataValues(
        IntPtr channelHandle, // SizedPtrIn channelHandle
        [In, MarshalAs(UnmanagedType.LPArray)] double[] values, // Number values
        uint nValues // unsigned32 nValues
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_ReplaceDataValues(
        IntPtr channelHandle,
        int indexOfFirstValueToReplace,
        [In, MarshalAs(UnmanagedType.LPArray)] object[] values, // Number values
        uint nValues
      );


      /// <summary>
      /// The component arrays are parallel, and each must hold at least nValues entries.
      /// </summary>
      [DllImport(dllName)]
      public static extern DDCError DDC_SetDataValuesTimestampComponents(
        IntPtr channelHandle,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] year,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] month,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] day,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] hour,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] minute,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] second,
        [In, MarshalAs(UnmanagedType.LPArray)] double[] miliSecond,
        uint nValues 
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_AppendDataValuesTimestampComponents(
        IntPtr channelHandle,                      // SizedPtrIn channelHandle
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] year,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] month,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] day,             // pointer values  Ptr to array
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] hour,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] minute,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] second,
        [In, MarshalAs(UnmanagedType.LPArray)] double[] miliSecond,
        uint nValues                        // unsigned32 nValues
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_ReplaceDataValuesTimestampComponents(
        IntPtr channelHandle, // SizedPtrIn channelHandle
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] indexOfFirstValueToReplace, // pointer indexOfFirstValueToReplace
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] year,             // pointer values  Ptr to array
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] month,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] day,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] hour,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] minute,
        [In, MarshalAs(UnmanagedType.LPArray)] uint[] second,
        [In, MarshalAs(UnmanagedType.LPArray)] double[] miliSecond,
        uint nValues
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_SetFilePropertyTimestampComponents(
        IntPtr fileHandle,                         // SizedPtrIn fileHandle
        string property,                       // String property
        uint year,                               // unsigned32 year
        uint month,                              // unsigned32 month
        uint day,                                // unsigned32 day
        uint hour,                               // unsigned32 hour
        uint minute,                             // int32 minute
        uint second,                             // int32 second
        double milliSecond                          // Float64 milliSecond
      );

      /// <summary>
      /// The property value is passed by reference, as the native signature expects.
      /// </summary>
      [DllImport(dllName)]
      public static extern DDCError DDC_SetFilePropertyV(
        IntPtr fileHandle,                         // SizedPtrIn fileHandle
        string property,                      // String property
        ref string value               // SizedPtrIn value:  VARIANT that contains valid values for the specified property
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_CreateFilePropertyTimestampComponents(
        IntPtr fileHandle,                         // SizedPtrIn fileHandle
        string property,                       // String property
        uint year,                               // unsigned32 year
        uint month,                              // unsigned32 month
        uint day,                                // unsigned32 day
        uint hour,                               // unsigned32 hour
        uint minute,                             // int32 minute
        uint second,                             // int32 second
        double milliSecond                        // Float64 milliSecond
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_CreateFilePropertyV(
        IntPtr fileHandle,                         // SizedPtrIn fileHandle
        string property,                       // String property
        DDCDataType dataType,                // unsigned32 dataType
        ref string value               // SizedPtrIn value
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_SetChannelGroupPropertyTimestampComponents(
        IntPtr channelGroupHandle,                 // SizedPtrIn channelGroupHandle
        string property,                       // String property
        uint year,                               // unsigned32 year
        uint month,                              // unsigned32 month
        uint day,                                // unsigned32 day
        uint hour,                               // unsigned32 hour
        uint minute,                             // int32 minute
        uint second,                             // int32 second
        double milliSecond                        // Float64 milliSecond
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_SetChannelGroupPropertyV(
        IntPtr channelGroupHandle,                 // SizedPtrIn channelGroupHandle
        string property,                       // String property
        ref string value               // SizedPtrIn value:  VARIANT that contains valid values for the specified prope
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_CreateChannelGroupPropertyTimestampComponents(
        IntPtr channelGroupHandle,                 // SizedPtrIn channelGroupHandle
        string property,                       // String property,
        uint year,                               // unsigned32 year
        uint month,                              // unsigned32 month
        uint day,                                // unsigned32 day
        uint hour,                               // unsigned32 hour
        uint minute,                             // int32 minute
        uint second,                             // int32 second
        double milliSecond                        // Float64 milliSecond
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_CreateChannelGroupPropertyV(
        IntPtr channelGroupHandle,                 // SizedPtrIn channelGroupHandle
        string property,                       // String property
        DDCDataType dataType,                // unsigned32 dataType
        ref string value               // SizedPtrIn value
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_SetChannelPropertyTimestampComponents(
        IntPtr channelHandle,      // SizedPtrIn channelHandle
        string property,       // String property
        uint year,               // unsigned32 year
        uint month,              // unsigned32 month
        uint day,                // unsigned32 day
        uint hour,               // unsigned32 hour
        uint minute,             // unsigned32 minute
        uint second,             // unsigned32 second, rest: Float64 milliSecond
        double milliSecond // Float64 milliSecond
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_SetChannelPropertyV(
        IntPtr channelHandle,                      // SizedPtrIn channelHandle
        string property,                       // String property
        ref string value               // SizedPtrIn value: VARIANT that contains valid values for the specified prope
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_CreateChannelPropertyTimestampComponents(
        IntPtr channelHandle,                    // SizedPtrIn channelHandle
        string property,                     // String property
        uint year,                             // unsigned32 year
        uint month,                            // unsigned32 month
        uint day,                              // unsigned32 day
        uint hour,                             // unsigned32 hour
        uint minute,                           // unsigned32 minute
        uint second,                           // unsigned32 second
        double milliSecond                      // Float64 milliSecond
      );

      [DllImport(dllName)]
      public static extern DDCError DDC_CreateChannelPropertyV(
        IntPtr channelHandle,                   // SizedPtrIn channelHandle
        string property,                  // String property
        DDCDataType dataType,           // unsigned32 dataType
        ref string value          // SizedPtrIn value
      );

      /// <summary>
      /// Returns the library's text for one of the DDCError codes. The text belongs to the
      /// library, so it comes as a pointer that the caller reads and does not free.
      /// </summary>
      [DllImport(dllName)]
      public static extern IntPtr DDC_GetLibraryErrorDescription(
          [param: MarshalAs(UnmanagedType.I4)] Int32 errorCode //int32 errorCode  -6201 = DDC_OutOfMemory, ...
      );

      /// <summary>
      /// Releases memory that was allocated by the native library.
      /// </summary>
      [DllImport(dllName)]
      public static extern void DDC_FreeMemory([In] IntPtr memoryPointer);
    }

    #endregion

    /// <summary>
    /// Values are fixed by the native library and are not consecutive. Never renumber or reorder
    /// them.
    /// </summary>
    public enum DDCDataType {
        DDC_UInt8     = 5,
        DDC_Int16     = 2,
        DDC_Int32     = 3,
        DDC_Float     = 9,
        DDC_Double    = 10,
        DDC_String    = 23,
        DDC_Timestamp = 30
    }

    /// <summary>
    /// Codes are fixed by the native library and run from -6201 to -6226, with -6223 absent.
    /// ErrorBegin and ErrorEnd alias the first and last codes, so ToString on those values may
    /// return either name.
    /// </summary>
    public enum DDCError {
      DDC_NoError = 0,
      DDC_ErrorBegin = -6201,
      DDC_OutOfMemory = -6201,
      DDC_InvalidArgument = -6202,
      DDC_InvalidDataType = -6203,
      DDC_UnexpectedError = -6204,
      DDC_UsiCouldNotBeLoaded = -6205,
      DDC_InvalidFileHandle = -6206,
      DDC_InvalidChannelGroupHandle = -6207,
      DDC_InvalidChannelHandle = -6208,
      DDC_FileDoesNotExist = -6209,
      DDC_CannotWriteToReadOnlyFile = -6210,
      DDC_StorageCouldNotBeOpened = -6211,
      DDC_FileAlreadyExists = -6212,
      DDC_PropertyDoesNotExist = -6213,
      DDC_PropertyDoesNotContainData = -6214,
      DDC_PropertyIsNotAScalar = -6215,
      DDC_DataObjectTypeNotFound = -6216,
      DDC_NotImplemented = -6217,
      DDC_CouldNotSaveFile = -6218,
      DDC_MaximumNumberOfDataValuesExceeded = -6219,
      DDC_InvalidChannelName = -6220,
      DDC_DuplicateChannelName = -6221,
      DDC_DataTypeNotSupported = -6222,
      DDC_FileAccessDenied = -6224,
      DDC_InvalidTimeValue = -6225,
      DDC_ReplaceNotSupportedForSavedTDMSData = -6226,
      DDC_ErrorEnd = -6226
    }

    /// <summary>
    /// An existing file is deleted first so that creation always starts from an empty file. The
    /// group name embeds the block number: blockNr 3 gives "Block[3] Data".
    /// </summary>
    public TDMFile(string filePath, int blockNr) {
      this._filePath = filePath;
      if (System.IO.File.Exists(filePath)) {
        System.IO.File.Delete(filePath);
      }
      // The fileType must be one of the two DDC_FILE_TYPE constants. A failing call throws,
      // leaving no group handle.
      CheckError( NativeMethods.DDC_CreateFile( filePath, DDC_FILE_TYPE_TDM, "TransAS DIAdem export", "Exported data from TransAS 3", "", "TransAS 3", out _fileHandle ) );
      CheckError( NativeMethods.DDC_AddChannelGroup( _fileHandle, string.Format("Block[{0}] Data", blockNr), "", out _cgHandle ) );
    }

    /// <summary>
    /// Every channel is created as double. The returned ID is the handle's index: the third channel
    /// added gets ID 2.
    /// </summary>
    public int AddChannel( string name, string description, string unit ) {
      IntPtr c = new IntPtr(0);
      CheckError( NativeMethods.DDC_AddChannel( _cgHandle, DDCDataType.DDC_Double, name, description, unit, out c ) );
      _cHandles.Add( c );
      return _cHandles.Count - 1;
    }

    public void AppendData( int channelID, double[] data ) {
      // Repeated calls extend the channel. The whole array is passed, so nValues always equals its
      // length.
      CheckError( NativeMethods.DDC_AppendDataValues( _cHandles[channelID], data, (uint)data.Length ) );
    }

    public void AddProperty(int channelID, string name, string value) {
      // The property is always created with string type. An unknown channelID throws from the list
      // indexer before the native call.
      CheckError(NativeMethods.DDC_CreateChannelPropertyV(_cHandles[channelID], name, DDCDataType.DDC_String, ref value));
    }

    public void Save() {
      CheckError( NativeMethods.DDC_SaveFile( this._fileHandle ) );
    }

    public void Close() {
      // The handle is not reset after closing, so the object must not be used after Close.
      CheckError( NativeMethods.DDC_CloseFile( this._fileHandle ) );
    }

    /// <summary>
    /// Any non-zero code throws. The message is the enum name, a newline, then the library's
    /// description of the code.
    /// </summary>
    private void CheckError( DDCError err ) {
      if (err != DDCError.DDC_NoError) {
        throw new Exception(err.ToString() + "\n" + Marshal.PtrToStringAnsi(NativeMethods.DDC_GetLibraryErrorDescription((int)err)));
      }
    }
  }
}
