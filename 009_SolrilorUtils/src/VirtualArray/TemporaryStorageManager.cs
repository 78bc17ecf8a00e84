using System;
using System.Reflection;
using System.IO;

namespace Solrilor.Utils.VirtualArray
{
	/// <summary>
	/// Manages temporary disk files for <see cref="VirtualArray&lt;T&gt;"/>.
	/// </summary>
	public class TemporaryStorageManager
	{
		#region Object
		readonly object			syncObject;
		string _tempDir;
		string _filePrefix;
		long _maxMem;
		long _memAllocated;
		long _nextFileId;
		
		/// <summary>
		/// Creates a new instance of <see cref="TemporaryStorageManager"/>
		/// with default settings.
		/// </summary>
		public TemporaryStorageManager()
		{
			// The lock object must exist before the TempDirectory setter runs, because that setter
			// locks on it.
			syncObject = new object();
			// Assigning through the property rather than the field also builds the file prefix.
			TempDirectory = Path.GetTempPath();
			// The default budget is 1 GB shared by all arrays using this manager.
			_maxMem = 1024 * 1024 * 1024; // 1 GB
			_memAllocated = 0;
			_nextFileId = 0;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the directory for temporary files.
		/// </summary>
		/// <value>Can be empty to use the default location.</value>
		public string TempDirectory
		{
			get { return _tempDir; }
			set {
				lock( syncObject ) {
					_tempDir = value;
					string name = string.Empty;
					try {
						// GetEntryAssembly can return null, for example when called from unmanaged
						// code; the catch then leaves the name empty.
						name = Assembly.GetEntryAssembly().GetName().Name;
					} catch {}
					string dir = string.IsNullOrEmpty( value ) ? Path.GetTempPath() : value;
					// Adding the process id keeps files from two running copies of the same
					// program apart. For example, "app_1234_" followed by a counter.
					_filePrefix = Path.Combine( dir, name + "_" + System.Diagnostics.Process.GetCurrentProcess().Id.ToString() + "_" );
				}
			}
		}
		
		#endregion
		
		#region Memory counting

		/// <summary>
		/// Gets or sets the maximum of memory that all <see cref="VirtualArray&lt;&gt;"/> instances
		/// together should use.
		/// </summary>
		public long MaxMemoryUsage
		{
			get { lock(syncObject) return _maxMem; }
			set { lock(syncObject) _maxMem = value; }
		}
		
		/// <summary>
		/// Request allocation of additional memory.
		/// </summary>
		/// <param name="newAmount">Amount in bytes.</param>
		/// <param name="alreadyAllocated">Amount held by the calling object.</param>
		/// <returns>True if memory could be allocated.</returns>
		public bool RequestMemory( int newAmount, long alreadyAllocated )
		{
			lock( syncObject ) {
				// limit array memory usage to 50% total and 25% free memory with respect to other allocations
				if( newAmount + alreadyAllocated > _maxMem / 2 )
					return false;
				// Worked example with the default 1 GB budget: a caller may hold at most 512 MB in
				// total, and one request may take at most a quarter of the free memory counted
				// together with what the caller already holds.
				if( newAmount > ((_maxMem - _memAllocated + alreadyAllocated) / 4) )
					return false;
				// A single request may also take at most half of what is still unallocated across
				// all callers.
				if( newAmount > (_maxMem - _memAllocated) / 2 )
					return false;
				_memAllocated += newAmount;
				return true;
			}
		}
		
		/// <summary>
		/// Return memory to <see cref="TemporaryStorageManager"/>.
		/// </summary>
		/// <param name="amount">Amount in bytes.</param>
		public void ReturnMemory( long amount )
		{
			lock( syncObject ) {
				// The counter is not checked here, so returning more than was granted drives it
				// below zero and loosens later limits.
				_memAllocated -= amount;
			}
		}
		
		#endregion
		
		#region File creation

		/// <summary>
		/// Creates a new <see cref="Stream"/> not yet associated with a file.
		/// </summary>
		/// <returns>A <see cref="FileStream"/> representing a temporary file.</returns>
		public Stream GetTemporaryStream()
		{
			lock( syncObject ) {
				string fileName;
				do {
					// The counter only grows, so names are never reused within a process, and
					// names that already exist on disk are skipped.
					fileName = _filePrefix + (++_nextFileId);
				} while( File.Exists( fileName ) );
				// CreateNew throws if another process creates the same name between the Exists
				// check and this call.
				return new FileStream(
					fileName
					, FileMode.CreateNew
					, FileAccess.ReadWrite
					, FileShare.None
					, 1   // we are using unbuffered I/O at ring buffer level
					, FileOptions.DeleteOnClose
					);  // kernel will delete the file on close
			}
		}
		
		#endregion
	}
}
