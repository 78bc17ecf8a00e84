/*
 * Typed view of one entry in a ZipContainer whose content is loaded lazily, cached, and written
 * back on change. The Content getter reads the entry according to ContentType: text, an
 * XML-deserialized object, bytes or a bitmap. The setter stores a new value and calls Save, which
 * raises BeforeSaving, writes through the container, saves the container and raises Saved. If the
 * cached object implements INotifyPropertyChanged, each of its property changes triggers Save. The
 * constructor subscribes to the container's EntriesChanged so that renames and removals of this
 * entry become NameChanged and Removed, and Dispose unsubscribes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;

namespace Solrilor.Utils.Compression
{
	public class ZipContentFile<T> : IContentFile, IDisposable
	{
		private ZipContainer _zipContainer;
		private ZipArchiveEntry _entry;
		private ZipContentType _contentType;
		/// <summary>
		/// A null value means nothing is loaded; the next Content read loads the entry again.
		/// </summary>
		private T _cachedContent = default(T);
		private bool _ignoreCheck;
		private bool _isDisposed;

		#region Constructor

		public ZipContentFile(ZipContainer zipContainer, string fullname, ZipContentType contentType)
		{
			// Initialize must run first because the lookup below uses _zipContainer.
			Initialize(zipContainer, null, contentType);

			var foundEntity = _zipContainer.FindEntry(fullname);
			if (foundEntity == null)
			{
				// An entry that does not exist yet is obtained through CreateOrOpenEntry.
				foundEntity = _zipContainer.CreateOrOpenEntry(fullname);
			}

			_entry = foundEntity;
		}

		public ZipContentFile(ZipContainer zipContainer, ZipArchiveEntry entry, ZipContentType contentType)
		{
			Initialize(zipContainer, entry, contentType);
		}
		#endregion

		#region Event

		public event EventHandler<ZipContentArgs> BeforeSaving;
		public event EventHandler<ZipContentArgs> Saved;
		public event EventHandler<ZipContentNameArgs> NameChanged;
		public event EventHandler<ZipContentArgs> Removed;
		public event EventHandler Disposed;

		protected void RaiseBeforeSavingEvent(ZipContentArgs arg)
		{
			if (BeforeSaving != null)
			{
				BeforeSaving(this, arg);
			}
		}

		protected void RaiseSavedEvent(ZipContentArgs arg)
		{
			if (Saved != null)
			{
				Saved(this, arg);
			}
		}

		protected void RaiseNameChangedEvent(ZipContentNameArgs arg)
		{
			if (NameChanged != null)
			{
				NameChanged(this, arg);
			}
		}

		protected void RaiseRemovedEvent(ZipContentArgs arg)
		{
			if (Removed != null)
			{
				Removed(this, arg);
			}
		}

		protected void RaiseDisposedEvent()
		{
			if (Disposed != null)
			{
				Disposed(this, EventArgs.Empty);
			}
		}
		#endregion

		#region EventHandler
		private void _zipContainer_EntriesChanged(object sender, EntryEventArgs e)
		{
			switch (e.ChangeType)
			{
				case ZipChangeType.Renamed:
				{
					// A rename matches when either the old or the new entry equals this file's
					// entry.
					if ((e.OldZipEntry != null && e.OldZipEntry.Equals(_entry)) || (e.ZipEntry != null && e.ZipEntry.Equals(_entry)))
					{
						RaiseNameChangedEvent(new ZipContentNameArgs(e.OldFileName, e.FileName));
					}
				}
					break;
				case ZipChangeType.Removed:
				{
					if (e.ZipEntry.Equals(_entry))
					{
						RaiseRemovedEvent(new ZipContentArgs(this));
					}
				}
					break;
			}
		}
		#endregion

		#region Properties

		public bool IsDisposed
		{
			get { return _isDisposed; }
			private set { _isDisposed = value; }
		}

		public bool EventBeforeSavingAttached
		{
			get { return BeforeSaving != null; }
		}

		public string ArchiveFilepath
		{
			get { return _zipContainer.Filepath; }
		}

		public string Fullname
		{
			get { return _entry != null ? _entry.FullName : ""; }
			// Does nothing on a read-only container. _entry is replaced only when the container
			// returns a new entry. NameChanged is raised regardless, so when no new entry comes
			// back both names in the event are the same.
			set
			{
				if (_zipContainer.ReadOnly)
				{
					return;
				}

				var nameBefore = Fullname;

				RenameResult result;
				var newEntry = _zipContainer.RenameFileInternal(Fullname, value, out result);

				if (newEntry != null)
				{
					_entry = newEntry;
				}

				RaiseNameChangedEvent(new ZipContentNameArgs(nameBefore, Fullname));
			}
		}

		public ZipArchiveEntry Entry
		{
			get { return _entry; }
			set { _entry = value; }
		}

		public ZipContentType ContentType
		{
			get { return _contentType; }
		}

		public T Content
		{
			get
			{
				// Loads only when no value is cached; a loaded object is reused on later reads.
				if (_cachedContent == null)
				{
					switch (ContentType)
					{
						case ZipContentType.Text:
							// Convert.ChangeType turns the entry's text into T, so T must be
							// string or convertible from it.
							_cachedContent = (T)Convert.ChangeType(_zipContainer.ReadTextFile(_entry), typeof(T));
							break;
						case ZipContentType.Xml:
							// The entry's text is deserialized into an object of type T.
							_cachedContent = _zipContainer.ReadTextFile(_entry).DeserializeObject<T>();
							break;
						case ZipContentType.Binary:
							_cachedContent = (T)Convert.ChangeType(_zipContainer.ReadByteArray(_entry), typeof(T));
							break;
                        case ZipContentType.Bitmap:
                            _cachedContent = (T)Convert.ChangeType(_zipContainer.ReadByteArray(_entry).ByteArrayToImage(), typeof(T));
                            break;
                    }

					// Subscribing means edits made inside the loaded object are saved back to the
					// archive automatically.
					var notifyPropertyChanged = _cachedContent as INotifyPropertyChanged;
					if (notifyPropertyChanged != null)
					{
						notifyPropertyChanged.PropertyChanged += notifyPropertyChanged_PropertyChanged;
					}

					var extender = _cachedContent as IZipContentExtender;
					if (extender != null)
					{
						// Content that implements IZipContentExtender is given the owning
						// container.
						extender.ZipContainer = _zipContainer;
					}
				}




				return _cachedContent;
			}
			set
			{
				// The old value is unsubscribed first so its later property changes no longer
				// trigger saves.
				var notifyPropertyChanged = _cachedContent as INotifyPropertyChanged;
				if (notifyPropertyChanged != null)
				{
					notifyPropertyChanged.PropertyChanged -= notifyPropertyChanged_PropertyChanged;
				}

				var backup = _cachedContent;

				_cachedContent = value;

				notifyPropertyChanged = _cachedContent as INotifyPropertyChanged;
				if (notifyPropertyChanged != null)
				{
					notifyPropertyChanged.PropertyChanged += notifyPropertyChanged_PropertyChanged;
				}

				var result = Save();

				if (!result)
				{
					// When Save fails, the previous value is restored and listened to again.
					_cachedContent = backup;

					notifyPropertyChanged = _cachedContent as INotifyPropertyChanged;
					if (notifyPropertyChanged != null)
					{
						notifyPropertyChanged.PropertyChanged += notifyPropertyChanged_PropertyChanged;
					}
				}
				else
				{
					// After a successful save the cache is cleared, so the next read returns a
					// freshly loaded object, not the one just assigned.
					_cachedContent = default(T);
				}
			}
		}

		public Type ContentDatatype
		{
			// Reads Content, so this may load the entry from the archive.
			get { return Content != null ? Content.GetType() : null; }
		}

		/// <summary>
		/// When true, a Cancel set by a BeforeSaving handler is ignored and Save proceeds; the
		/// setter does nothing on a read-only container.
		/// </summary>
		public bool IgnoreCheck
		{
			get { return _ignoreCheck; }
			set
			{
				if (_zipContainer.ReadOnly)
				{
					return;
				}

				_ignoreCheck = value;
			}
		}
		#endregion

		/// <summary>
		/// Any property change on the cached object rewrites the whole entry.
		/// </summary>
		private void notifyPropertyChanged_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Save();
		}

		/// <summary>
		/// Reading Content here may load the entry first if nothing is cached. Handlers for
		/// BeforeSaving and NameChanged are cleared. Disposed is raised last so its listeners run
		/// after the rest of the teardown.
		/// </summary>
		public void Dispose()
		{
			IsDisposed = true;

			var disposable = Content as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}

			_cachedContent = default(T);

			_zipContainer.EntriesChanged -= _zipContainer_EntriesChanged;

			BeforeSaving = null;
			NameChanged = null;

			RaiseDisposedEvent();
		}

		/// <summary>
		/// The EntriesChanged subscription made here is removed in Dispose.
		/// </summary>
		private void Initialize(ZipContainer zipContainer, ZipArchiveEntry entry, ZipContentType contentType)
		{
			_zipContainer = zipContainer;
			_zipContainer.EntriesChanged += _zipContainer_EntriesChanged;
			_entry = entry;
			_contentType = contentType;
		}

		/// <summary>
		/// Copies in 16 KB chunks until Read returns 0, writing only the bytes actually read in
		/// each pass.
		/// </summary>
		public static void CopyStream(Stream input, Stream output)
		{
			var buffer = new byte[16 * 1024];

			int bytesRead;
			while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, bytesRead);
			}
		}

		/// <summary>
		/// Returns false when nothing is cached, when the container is read-only, when a handler
		/// cancels and IgnoreCheck is off, or when the content type is unhandled. Otherwise it
		/// writes by the entry's full name, saves the container and raises Saved with the same
		/// args.
		/// </summary>
		public bool Save()
		{
			if (_cachedContent == null)
			{
				return false;
			}

			if (_zipContainer.ReadOnly)
			{
				return false;
			}

			var eventResult = new ZipContentArgs(this);

			RaiseBeforeSavingEvent(eventResult);

			if (eventResult.Cancel == true && !IgnoreCheck)
			{
				return false;
			}

			var fullname = _entry.FullName;
			var result = true;
			switch (ContentType)
			{
				case ZipContentType.Text:
					// Text content is stored as its ToString form.
					_zipContainer.UpdateTextFile(fullname, _cachedContent.ToString());
					break;
				case ZipContentType.Xml:
					_zipContainer.UpdateTextFile(fullname, _cachedContent.SerializeObject());
					break;
				case ZipContentType.Binary:
					_zipContainer.CreateBinaryFile(fullname, (byte[]) Convert.ChangeType(_cachedContent, typeof(byte[])), true);
					break;
                case ZipContentType.Bitmap:
                    // Bitmap content is converted to a byte array before being written as a binary
                    // file.
                    var byteArray = (_cachedContent as Bitmap).ImageToByteArray();
                    _zipContainer.CreateBinaryFile(fullname, byteArray, true);
                    break;
                default:
					result = false;
					break;
			}

			if (result)
			{
				// The container is saved after every successful entry write, so each Save persists
				// the archive.
				_zipContainer.Save();
				RaiseSavedEvent(eventResult);

				return true;
			}

			return false;
		}


		public override string ToString()
		{
			// Gives the entry's full name, or an empty string when there is no entry.
			return Fullname;
		}
	}
}
