internal partial class Module1
{
	/// <summary>
	/// ow uses this as a once-flag. Interlocked.Exchange sets it to 1, and only the call that saw 0
	/// runs the unload steps. oe sets it back to 0, so a later ow can run them again.
	/// FixedAddressValueType keeps the static at one fixed address for the life of the domain, so
	/// native code holding its address stays valid.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int gy;

	/// <summary>
	/// oh resets this to f.Progress.NotStarted.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static f.Progress ha;

	/// <summary>
	/// oj resets this to f.Progress.NotStarted.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static f.Progress hc;

	/// <summary>
	/// ow does nothing while this is 0. od sets it to 0.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int hh;

	/// <summary>
	/// of clears this to false.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static bool hj;

	/// <summary>
	/// og resets this to f.Progress.NotStarted.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static f.Progress hk;

	/// <summary>
	/// oi resets this to f.Progress.NotStarted.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static f.Progress hm;

	/// <summary>
	/// End pointer of the app-domain exit list. _initatexit_app_domain sets it equal to the begin
	/// pointer, so the list starts empty. It holds the same encoded value as the begin pointer, not
	/// a raw address.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value that pf reads back. pg sets it to null before calling ph.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe void* jp;

	/// <summary>
	/// Nesting count kept by pl and pm. pl restarts it at 0 whenever pk reports false, and then
	/// increments it. pm calls pj when it drops back to 0.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int jq;

	/// <summary>
	/// Set to 32 by _initatexit_app_domain: 256 bytes holds 32 function pointers of 8 bytes each.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Holds an EncodePointer result, not a usable address. It must go through DecodePointer before
	/// it is dereferenced.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Windows API that reverses EncodePointer. Given a value that EncodePointer produced in the
	/// same process, it returns the original pointer.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SecurityCritical]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* DecodePointer(void* _Ptr);

	/// <summary>
	/// Windows API that encodes a pointer with a per-process value. Both _initatexit methods pass
	/// their list block through it before storing it.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[System.Security.SecurityCritical]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* EncodePointer(void* _Ptr);

	/// <summary>
	/// The HDF5 externs below are implemented in unmanaged code. PreserveSig hands back their
	/// status or identifier unchanged, and HDF5 reports failure as a negative return rather than an
	/// exception, so callers must test results. This call copies the comment of object p1 under
	/// location p0 into buffer p3 of p2 bytes.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Gget_comment(int p0, sbyte* p1, ulong p2, sbyte* p3);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* pv(ulong p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void pw(void* p0);
	/// <summary>
	/// Sets comment text p2 on object p1 relative to location p0. Both strings are NUL-terminated
	/// bytes.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Gset_comment(int p0, sbyte* p1, sbyte* p2);
	/// <summary>
	/// Initializes the HDF5 library and returns a non-negative value on success.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5open();
	/// <summary>
	/// Releases a property list identifier obtained from H5Pcreate. Each successful create needs
	/// exactly one close.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Pclose(int p0);
	/// <summary>
	/// The __Cxx externs are C++ runtime exception-handling helpers, declared cdecl with
	/// SetLastError.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();
	/// <summary>
	/// Tells HDF5 not to register its own process-exit cleanup. It only has effect before the
	/// library is initialized, so it must precede H5open and any other HDF5 call.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5dont_atexit();
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxDetectRethrow(void* p0);
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);
	/// <summary>
	/// Creates a property list of class p0. The identifier must later go to H5Pclose.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Pcreate(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void delete(void* p0);
	/// <summary>
	/// Passes major, minor and release numbers to the library, which compares them with its own
	/// version.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5check_version(uint p0, uint p1, uint p2);
	/// <summary>
	/// Arguments are the file name, access flags, creation property list and access property list.
	/// Returns a file identifier, or a negative value on failure.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Fcreate(sbyte* p0, uint p1, int p2, int p3);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* @new(ulong p0);
	/// <summary>
	/// Writes buffered data of file p0 to storage. The scope argument chooses between that file
	/// alone and its whole mount hierarchy.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Fflush(int p0, H5F_scope_t p1);
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Fclose(int p0);
	/// <summary>
	/// Arguments are the file name, access flags and access property list. Returns a file
	/// identifier that H5Fclose must release.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Fopen(sbyte* p0, uint p1, int p2);
	/// <summary>
	/// Copies the text of error message p0 into buffer p2 of p3 bytes and stores its type in p1. It
	/// returns the message length, so a call with a null buffer can size the buffer first.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe long H5Eget_msg(int p0, H5E_type_t* p1, sbyte* p2, ulong p3);
	/// <summary>
	/// Registers a virtual file driver described by the class structure and returns its identifier,
	/// which H5Pset_driver then attaches to an access list. md and me have the shape of such driver
	/// callbacks.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5FDregister(H5FD_class_t* p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern H5I_type_t H5Iget_type(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* H5P_get_driver_info(H5P_genplist_t* p0);
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void free(void* p0);
	/// <summary>
	/// Attaches driver p1, with driver-specific data p2, to file access list p0.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Pset_driver(int p0, int p1, void* p2);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe H5P_genplist_t* H5P_object_verify(int p0, int p1);
	/// <summary>
	/// Empties the HDF5 error stack given by p0. md calls it with 0 before closing so earlier
	/// errors are gone.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Eclear2(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5P_get_driver(H5P_genplist_t* p0);
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* calloc(ulong p0, ulong p1);
	/// <summary>
	/// Positive if list p0 belongs to class p1, 0 if not, negative on error.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Pisa_class(int p0, int p1);
	/// <summary>
	/// Fills statbuf p3 with information about object p1 under location p0. The p2 flag decides
	/// whether symbolic links are followed.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Gget_objinfo(int p0, sbyte* p1, uint p2, H5G_stat_t* p3);
	/// <summary>
	/// Creates a dataspace of rank p0 with current sizes p1 and maximum sizes p2. A null p2 makes
	/// the maximum equal the current size, which rules out later growth through H5Dextend.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Screate_simple(int p0, ulong* p1, ulong* p2);
	/// <summary>
	/// Removes the attribute named p1 from object p0.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Adelete(int p0, sbyte* p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Dclose(int p0);
	/// <summary>
	/// Arguments are the space, operator, start, stride, count and block, each array holding one
	/// entry per dimension; a null stride or block means 1. Example: on rank 2, start {0,10} and
	/// count {5,1} select rows 0 to 4 of column 10.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Sselect_hyperslab(int p0, H5S_seloper_t p1, ulong* p2, ulong* p3, ulong* p4, ulong* p5);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Aclose(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Tclose(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Sselect_all(int p0);
	/// <summary>
	/// Returns a new datatype identifier for attribute p0. The caller owns it and must release it
	/// with H5Tclose.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Aget_type(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Gunlink(int p0, sbyte* p1);
	/// <summary>
	/// Fills current and maximum sizes into p1 and p2, either of which may be null, and returns the
	/// rank. Each array needs rank entries, which H5Sget_simple_extent_ndims gives first.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Sget_simple_extent_dims(int p0, ulong* p1, ulong* p2);
	/// <summary>
	/// Sets chunked layout with rank p1 and chunk sizes p2 on creation list p0. Chunking is
	/// required before H5Pset_deflate or H5Dextend can apply.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Pset_chunk(int p0, int p1, ulong* p2);
	/// <summary>
	/// Grows dataset p0 to the sizes in p1. It needs chunked layout and maximum sizes that allow
	/// the new extent.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Dextend(int p0, ulong* p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Dget_space(int p0);
	/// <summary>
	/// Adds deflate compression at level p1 (0 to 9) to creation list p0.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Pset_deflate(int p0, uint p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Aget_space(int p0);
	/// <summary>
	/// Opens dataset p1 under location p0. The identifier must be released through H5Dclose.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Dopen1(int p0, sbyte* p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Sclose(int p0);
	/// <summary>
	/// Creates attribute p1 on object p0 with datatype p2, dataspace p3 and creation list p4.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Acreate1(int p0, sbyte* p1, int p2, int p3, int p4);
	/// <summary>
	/// Creates dataset p1 under location p0 with datatype p2, dataspace p3 and creation list p4.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Dcreate1(int p0, sbyte* p1, int p2, int p3, int p4);
	/// <summary>
	/// Arguments are the dataset, memory type, memory space, file space, transfer list and buffer.
	/// p5 must hold the selected element count times the memory type size.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Dread(int p0, int p1, int p2, int p3, int p4, void* p5);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Awrite(int p0, int p1, void* p2);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Dget_type(int p0);
	/// <summary>
	/// Reads the whole attribute p0, converted to memory type p1, into buffer p2.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Aread(int p0, int p1, void* p2);
	/// <summary>
	/// Opens the attribute named p1 on object p0. The identifier goes to H5Aclose.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Aopen_name(int p0, sbyte* p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Sget_simple_extent_ndims(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Dwrite(int p0, int p1, int p2, int p3, int p4, void* p5);
	/// <summary>
	/// Positive if datatypes p0 and p1 are equal, 0 if not, negative on error.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Tequal(int p0, int p1);
	/// <summary>
	/// Creates a dataspace of the given class without dimensions, such as a scalar space.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Screate(H5S_class_t p0);
	/// <summary>
	/// Creates a link named p4 under p3 of kind p2, pointing to p1 relative to p0.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Glink2(int p0, sbyte* p1, H5L_type_t p2, int p3, sbyte* p4);
	/// <summary>
	/// Stores the member count of group p0 in p1. Valid indices for the by-index calls then run
	/// from 0 to that count minus 1.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Gget_num_objs(int p0, ulong* p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Gopen1(int p0, sbyte* p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Gclose(int p0);
	/// <summary>
	/// Copies the name of member p1 of group p0 into p2 of p3 bytes and returns the name length
	/// without the terminator. A null buffer returns the length alone.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe long H5Gget_objname_by_idx(int p0, ulong p1, sbyte* p2, ulong p3);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern H5G_obj_t H5Gget_objtype_by_idx(int p0, ulong p1);
	/// <summary>
	/// Creates group p1 under p0. p2 is a size hint for the name heap.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Gcreate1(int p0, sbyte* p1, ulong p2);
	/// <summary>
	/// Positive for variable-length string types. Data read with such a type holds pointers that
	/// H5Dvlen_reclaim must free.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Tis_variable_str(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern ulong H5Tget_precision(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Tset_size(int p0, ulong p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern ulong H5Tget_size(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern H5T_class_t H5Tget_class(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Tset_precision(int p0, ulong p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Tcreate(H5T_class_t p0, ulong p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Tget_offset(int p0);
	/// <summary>
	/// Returns a modifiable copy of type p0. The setters below need a copy like this, because
	/// predefined types cannot be changed.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Tcopy(int p0);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Tset_pad(int p0, H5T_pad_t p1, H5T_pad_t p2);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Tset_cset(int p0, H5T_cset_t p1);
	/// <summary>
	/// Frees the memory HDF5 allocated for the variable-length elements in buffer p3, described by
	/// type p0, space p1 and transfer list p2.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int H5Dvlen_reclaim(int p0, int p1, int p2, void* p3);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int H5Tset_offset(int p0, ulong p1);
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* _getFiberPtrId();
	/// <summary>
	/// C runtime cleanup that runs registered exit handlers without ending the process. ou calls
	/// it.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void abort();
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
	/// <summary>
	/// Decodes exactly utf8_bytes bytes as UTF-8, so the input needs no terminator and a zero byte
	/// inside the range is kept. Example: bytes 0x48 0x69 with length 2 give "Hi". Malformed
	/// sequences become U+FFFD through the default UTF8 decoder fallback.
	/// </summary>
	internal static unsafe string kx(sbyte* utf8, ulong utf8_bytes)
	{
		return new string(utf8, 0, (int)utf8_bytes, System.Text.Encoding.UTF8);
	}
	/// <summary>
	/// Returns the byte pointer stored in the first pointer-sized field of buffer. Nothing is
	/// copied, so the text stays owned by that buffer.
	/// </summary>
	internal static unsafe sbyte* ky(HDF5.ah* buffer)
	{
		return *(sbyte**)buffer;
	}
	/// <summary>
	/// Runs lf on the wrapper, then hands its memory to delete only when bit 0 of flags is set.
	/// Flags 0 leave the memory alone and flags 1 release it. The same address is returned in both
	/// cases.
	/// </summary>
	internal static unsafe void* lg(ClrstreamWrapper* wrapper, uint flags)
	{
		lf(wrapper);
		if ((flags & 1u) != 0u)
		{
			delete((void*)wrapper);
		}
		return (void*)wrapper;
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe aj* lh(aj* holder, AddStreamException t)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Target = t;
		return holder;
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe void li(aj* holder)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Free();
		*(long*)holder = 0L;
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static unsafe aj* lj(aj* holder)
	{
		System.IntPtr intPtr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
		*(void**)holder = intPtr.ToPointer();
		return holder;
	}
	[System.Security.SecuritySafeCritical]
	internal static unsafe System.IO.Stream lk(ak* holder)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		return (System.IO.Stream)gCHandle.Target;
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe ak* ll(ak* holder, System.IO.Stream t)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Target = t;
		return holder;
	}
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void lm(ak* holder)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Free();
		*(long*)holder = 0L;
	}
	[System.Security.SecuritySafeCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe ak* ln(ak* holder)
	{
		System.IntPtr intPtr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
		*(void**)holder = intPtr.ToPointer();
		return holder;
	}
	/// <summary>
	/// Reads bytes up to the first zero, using the system ANSI code page. A null pointer gives
	/// null.
	/// </summary>
	internal static unsafe string lo(sbyte* s)
	{
		return System.Runtime.InteropServices.Marshal.PtrToStringAnsi((System.IntPtr)(void*)s);
	}
	/// <summary>
	/// Turns the error items held through creator into one chained HDF5LibraryError. If the handle
	/// target is null, it returns a generic error instead. If the list exists but is empty, the
	/// loop never runs and the result is null.
	/// </summary>
	internal static unsafe System.Exception lr(HDF5.HDF5ExceptionCreater* creator)
	{
		if (lv((al*)creator) == null)
		{
			return new HDF5.HDF5LibraryError("Unknown HDF5 error");
		}
		object[] array;
		System.Exception ex = null;
		string text;
		int num;
		int num2;
		HDF5.HDF5ExceptionCreater.ErrorItem current;
		// The enumerator walks a copy of the list, so changes to the held list during formatting
		// cannot break enumeration.
		System.Collections.Generic.List<HDF5.HDF5ExceptionCreater.ErrorItem>.Enumerator enumerator = new System.Collections.Generic.List<HDF5.HDF5ExceptionCreater.ErrorItem>(lv((al*)creator)).GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				current = enumerator.Current;
				// Indexes 0 to 3 hold the major number, lp of it, the minor number and lp of it.
				// Indexes 4 to 6 hold the function name, line and description.
				array = new object[7];
				num2 = current.maj_num;
				array[0] = num2;
				array[1] = lp(num2, 0L);
				num = current.min_num;
				array[2] = num;
				array[3] = lp(num, 0L);
				array[4] = current.func_name;
				array[5] = current.line;
				array[6] = current.desc;
				text = string.Format("{0}: {1}, {2}: {3}, {6} (in {4} line {5})", array);
				// The first item becomes the innermost exception and each later item wraps the
				// previous one. For items A, B, C the result is C with inner B with inner A, so
				// the last item is outermost.
				if (ex != null)
				{
					ex = new HDF5.HDF5LibraryError(text, ex);
				}
				else
				{
					ex = new HDF5.HDF5LibraryError(text);
				}
			}
			while (enumerator.MoveNext());
		}
		return ex;
	}
	/// <summary>
	/// Frees the list handle through lx. After this, lr must not be called on creator, because
	/// reading the zeroed slot throws.
	/// </summary>
	internal static unsafe void lt(HDF5.HDF5ExceptionCreater* creator)
	{
		lx((al*)creator);
	}
	[System.Security.SecuritySafeCritical]
	internal static unsafe System.Collections.Generic.List<HDF5.HDF5ExceptionCreater.ErrorItem> lu(al* holder)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		return (System.Collections.Generic.List<HDF5.HDF5ExceptionCreater.ErrorItem>)gCHandle.Target;
	}
	[System.Security.SecuritySafeCritical]
	internal static unsafe System.Collections.Generic.List<HDF5.HDF5ExceptionCreater.ErrorItem> lv(al* holder)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		return (System.Collections.Generic.List<HDF5.HDF5ExceptionCreater.ErrorItem>)gCHandle.Target;
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe al* lw(al* holder, System.Collections.Generic.List<HDF5.HDF5ExceptionCreater.ErrorItem> t)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Target = t;
		return holder;
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe void lx(al* holder)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Free();
		*(long*)holder = 0L;
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static unsafe al* ly(al* holder)
	{
		System.IntPtr intPtr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
		*(void**)holder = intPtr.ToPointer();
		return holder;
	}
	/// <summary>
	/// Clears the HDF5 error stack, then runs mc on the same memory seen as an H5FD_clrstream_t,
	/// and only then frees that memory with the C runtime free. The result is captured before free,
	/// so the returned status is mc's. The pointer must not be used after this call.
	/// </summary>
	internal static unsafe int md(H5FD_t* filePointer)
	{
		H5Eclear2(0);
		int result = mc((H5FD_clrstream_t*)filePointer);
		free(filePointer);
		return result;
	}
	/// <summary>
	/// When flags is not null, stores 31 (bits 0 to 4 set) through it. It returns 0 whatever the
	/// input.
	/// </summary>
	internal static unsafe int me(H5FD_t* _f, uint* flags)
	{
		if (flags != null)
		{
			*(int*)flags = 31;
		}
		return 0;
	}
	internal static void H5FD_clrstream_term()
	{
		ez = 0;
	}
	[System.Security.SecuritySafeCritical]
	internal static unsafe AddStreamException ml(aj* holder)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		return (AddStreamException)gCHandle.Target;
	}
	/// <summary>
	/// Frees the GCHandle kept in the first slot of pin. Unlike li, it does not zero the slot, so
	/// each pin may pass through here once only.
	/// </summary>
	internal static unsafe void mo(HDF5.PinnedArray* pin)
	{
		nint intPtr = new System.IntPtr(*(long*)pin);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Free();
	}
	/// <summary>
	/// Returns the ulong array pointer stored at the start of buffer, without copying. mr reads the
	/// same field the same way.
	/// </summary>
	internal static unsafe ulong* mq(HDF5.bf* buffer)
	{
		return *(ulong**)buffer;
	}
	internal static unsafe ulong* mr(HDF5.bf* buffer)
	{
		return *(ulong**)buffer;
	}
	internal static unsafe ulong* mu(HDF5.bg* buffer)
	{
		return *(ulong**)buffer;
	}
	/// <summary>
	/// Hands the pointer stored at the start of buffer to pw.
	/// </summary>
	internal static unsafe void mv(HDF5.bg* buffer)
	{
		pw(*(void**)buffer);
	}
	/// <summary>
	/// Frees the handle in pin's first slot without zeroing it, as mo does, so one call per pin.
	/// </summary>
	internal static unsafe void mz(HDF5.PinnedObject* pin)
	{
		nint intPtr = new System.IntPtr(*(long*)pin);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Free();
	}
	/// <summary>
	/// Closes the dataspace identifier stored as the first int of converter. The close status is
	/// discarded.
	/// </summary>
	internal static unsafe void nd(HDF5.ArrayConverter* converter)
	{
		H5Sclose(*(int*)converter);
	}
	/// <summary>
	/// Returns the array of string pointers stored at the start of buffer. Its element count is not
	/// kept here.
	/// </summary>
	internal static unsafe sbyte** nl(HDF5.bi* buffer)
	{
		return *(sbyte***)buffer;
	}
	internal static unsafe uint* no(HDF5.bj* buffer)
	{
		return *(uint**)buffer;
	}
	/// <summary>
	/// Always throws, carrying both the failure that stopped loading and the one raised while
	/// undoing it. ox calls it when its own cleanup fails.
	/// </summary>
	internal static void nr(System.Exception innerException, System.Exception nestedException)
	{
		throw new f.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}
	/// <summary>
	/// Always throws ModuleLoadException with the given text. pa passes the message most recently
	/// stored through pc.
	/// </summary>
	internal static void ns(string errorMessage)
	{
		throw new f.ModuleLoadException(errorMessage);
	}
	internal static void ns(string errorMessage, System.Exception innerException)
	{
		throw new f.ModuleLoadException(errorMessage, innerException);
	}
	/// <summary>
	/// Passes handler to f.ModuleUninitializer._ModuleUninitializer.AddHandler. oq uses it to
	/// register ow.
	/// </summary>
	internal static void nt(System.EventHandler handler)
	{
		f.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		uint num = __scrt_native_dllmain_reason;
		switch (num)
		{
			case 1u:
			case 0u:
				return false;
		}
		return true;
	}
	[System.Security.SecuritySafeCritical]
	internal static unsafe int nx(void* cookie)
	{
		System.GC.KeepAlive(2147483647);
		return 0;
	}
	[System.Security.SecuritySafeCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool oa()
	{
		int num;
		if (ny() && !hf || nz() && !hl && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool ob()
	{
		return hd;
	}
	internal static void od()
	{
		hh = 0;
	}
	internal static void oe()
	{
		gy = 0;
	}
	internal static void of()
	{
		hj = false;
	}
	internal static void og()
	{
		hk = f.Progress.NotStarted;
	}
	internal static void oh()
	{
		ha = f.Progress.NotStarted;
	}
	internal static void oi()
	{
		hm = f.Progress.NotStarted;
	}
	internal static void oj()
	{
		hc = f.Progress.NotStarted;
	}
	[System.Security.SecuritySafeCritical]
	internal static unsafe void ol(f.LanguageSupport* support)
	{
		pc((bm*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		oc();
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe void oq(f.LanguageSupport* support)
	{
		pc((bm*)support, "The C++ module failed to load during registration for the unload events.\n");
		nt(new System.EventHandler(ow));
	}
	[System.Security.SecurityCritical]
	internal static void ot()
	{
		_app_exit_callback();
	}
	[System.Security.SecurityCritical]
	internal static unsafe int ou(void* cookie)
	{
		_exit_callback();
		hf = false;
		if (hi)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
			hi = false;
		}
		hl = false;
		return 0;
	}
	[System.Runtime.ConstrainedExecution.PrePrepareMethod]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SecurityCritical]
	internal static void ow(object sender, System.EventArgs e)
	{
		if (hh != 0 && System.Threading.Interlocked.Exchange(ref gy, 1) == 0)
		{
			bool num = System.Threading.Interlocked.Decrement(ref hg) == 0;
			ot();
			if (num)
			{
				ov();
			}
		}
	}
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void ox(f.LanguageSupport* support, System.Exception innerException)
	{
		try
		{
			bool num = System.Threading.Interlocked.Decrement(ref hg) == 0;
			ot();
			if (num)
			{
				ov();
			}
		}
		catch (System.Exception nestedException)
		{
			nr(innerException, nestedException);
		}
		catch
		{
			nr(innerException, null);
		}
	}
	[System.Security.SecurityCritical]
	internal static unsafe f.LanguageSupport* oy(f.LanguageSupport* support)
	{
		pe((bm*)support);
		return support;
	}
	[System.Security.SecurityCritical]
	internal static unsafe void oz(f.LanguageSupport* support)
	{
		pd((bm*)support);
	}
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void pa(f.LanguageSupport* support)
	{
		bool flag = false;
		// The empty try with its work in finally makes the increment of hg and the setting of flag
		// run together without interruption, so flag is true exactly when hg was raised.
		System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			pc((bm*)support, "The C++ module failed to load.\n");
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				System.Threading.Interlocked.Increment(ref hg);
				flag = true;
			}
			// os may replace the stored message through ol or oq as it moves through stages.
			os(support);
		}
		catch (System.Exception ex)
		{
			// Rollback happens only when hg was actually raised, so a failure before the increment
			// leaves the count untouched.
			if (flag)
			{
				ox(support, ex);
			}
			// Throws ModuleLoadException with whichever message was stored last, wrapping the
			// original exception.
			ns(pb((bm*)support), ex);
		}
		catch
		{
			if (flag)
			{
				ox(support, null);
			}
			ns(pb((bm*)support), null);
		}
	}
	[System.Security.SecuritySafeCritical]
	internal static unsafe string pb(bm* holder)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		return (string)gCHandle.Target;
	}
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe bm* pc(bm* holder, string t)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Target = t;
		return holder;
	}
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void pd(bm* holder)
	{
		nint intPtr = new System.IntPtr(*(long*)holder);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Free();
		*(long*)holder = 0L;
	}
	[System.Security.SecuritySafeCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe bm* pe(bm* holder)
	{
		System.IntPtr intPtr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
		*(void**)holder = intPtr.ToPointer();
		return holder;
	}
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe System.ValueType pf()
	{
		if (jp != null)
		{
			nint intPtr = new System.IntPtr(jp);
			return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(intPtr);
		}
		return null;
	}
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void pg(object value)
	{
		jp = null;
		ph(value);
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool pk()
	{
		int num;
		if (pi() == null)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		return (byte)num != 0;
	}
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void pl()
	{
		if (!pk())
		{
			pg(new object());
			jq = 0;
		}
		jq++;
	}
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void pm()
	{
		jq--;
		if (jq == 0)
		{
			pj();
		}
	}
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void pn()
	{
		System.Threading.Monitor.Enter(pi());
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void po()
	{
		System.Threading.Monitor.Exit(pi());
	}
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool pp()
	{
		bool flag = false;
		if (pk())
		{
			pn();
			flag = true;
		}
		return flag;
	}
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool pq()
	{
		bool flag = false;
		if (pk())
		{
			po();
			flag = true;
		}
		return flag;
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool pr()
	{
		pl();
		return pk();
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void ps()
	{
		pm();
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (pr() == flag)
		{
			System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
			jn = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			jr = jn;
			jo = 32ul;
			result = 1;
		}
		return result;
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe int _initatexit_app_domain()
	{
		bool flag = true;
		if (pr() == flag)
		{
			System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32ul;
		}
		return 1;
	}
	[System.Diagnostics.DebuggerStepThrough]
	internal static System.ModuleHandle pt()
	{
		return typeof(f.ThisModule).Module.ModuleHandle;
	}
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe delegate*<void*> pu(delegate*<void*> methodToken)
	{
		return (delegate*<void*>)pt().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer().ToPointer();
	}
}
