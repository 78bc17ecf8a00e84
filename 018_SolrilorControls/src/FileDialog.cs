/*
 * Wraps a WinForms OpenFileDialog and a SaveFileDialog in two classes that keep the file name in
 * their own field rather than in the dialog. Each ShowDialog copies that field into the dialog,
 * shows it, copies the chosen name back, and then clears the dialog's name. OpenFile also copies
 * the field in first. Most other members forward straight to the wrapped dialog, including events,
 * whose handlers attach to the dialog itself. Neither class derives from another type or
 * implements an interface, so callers release the dialog by calling Dispose explicitly.
 */
using System.ComponentModel;

namespace Solrilor.Controls
{
	using System;
	using System.Windows.Forms;

	public class OpenFileDialogZalraNex
	{
		#region Construction
		/// <summary>
		/// Initialisiert eine neue Instanz der OpenFileDialogZalraNex-Klasse.
		/// </summary>
		public OpenFileDialogZalraNex()
		{
			// RestoreDirectory starts on, so the working directory is put back when the dialog
			// closes; the RestoreDirectory property can turn it off.
			dlg=new OpenFileDialog();
			dlg.RestoreDirectory=true;
			// Taken from the new dialog so FileName holds the dialog's default before the first
			// showing.
			filename=dlg.FileName;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Ruft den Dateinamen ab, der im Dateidialog ausgewählt ist.
		/// Legen Sie ein Dateiname als Ausgangswert im Dateidialog.
		/// </summary>
		public string FileName
		{
			// Setting only stores the name; it reaches the dialog at the next ShowDialog or
			// OpenFile call.
			get{ return filename; }
			set{ filename=value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Zeigt das Dialogfeld an.
		/// </summary>
		public DialogResult ShowDialog()
		{
			// The stored name becomes the dialog's starting name, so a name set earlier or
			// returned by the last showing is offered again.
			dlg.FileName=filename;
			DialogResult res=dlg.ShowDialog();
			// Copied back for every result, including Cancel.
			filename=dlg.FileName;
			// Clearing the dialog leaves filename as the only place the name is held between
			// showings.
			dlg.FileName="";
			return res;
		}

		/// <summary>
		/// Zeigt das Dialogfeld an.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window owner)
		{
			// Same sequence as the parameterless overload, with the given window as owner.
			dlg.FileName=filename;
			DialogResult res=dlg.ShowDialog(owner);
			filename=dlg.FileName;
			dlg.FileName="";
			return res;
		}
		#endregion

		#region Fields
		/// <summary>
		/// Created once and reused for every showing, so options set through the forwarding
		/// properties persist between calls.
		/// </summary>
		readonly OpenFileDialog dlg;
		private string filename;
		#endregion

		#region Members from OpenFileDialog

		public System.Runtime.Remoting.ObjRef CreateObjRef(Type requestedType)
		{
			return dlg.CreateObjRef(requestedType);
		}

		public System.IO.Stream OpenFile()
		{
			// The name must be pushed in because the dialog's own name is cleared after each
			// showing, and it stays set in the dialog after this call.
			dlg.FileName=filename;
			return dlg.OpenFile();
		}

		public bool Multiselect
		{
			get{ return dlg.Multiselect; }
			set{ dlg.Multiselect = value; }
		}

		public bool ReadOnlyChecked
		{
			get{ return dlg.ReadOnlyChecked; }
			set{ dlg.ReadOnlyChecked = value; }
		}

		public bool ShowReadOnly
		{
			get{ return dlg.ShowReadOnly; }
			set{ dlg.ShowReadOnly = value; }
		}

		public void Reset()
		{
			// Resets only the wrapped dialog; the filename field keeps its value and is pushed
			// into the dialog again at the next ShowDialog or OpenFile.
			dlg.Reset();
		}

		public bool AddExtension
		{
			get{ return dlg.AddExtension; }
			set{ dlg.AddExtension = value; }
		}

		public bool CheckFileExists
		{
			get{ return dlg.CheckFileExists; }
			set{ dlg.CheckFileExists = value; }
		}

		public bool CheckPathExists
		{
			get{ return dlg.CheckPathExists; }
			set{ dlg.CheckPathExists = value; }
		}

		public string DefaultExt
		{
			get{ return dlg.DefaultExt; }
			set{ dlg.DefaultExt = value; }
		}

		public bool DereferenceLinks
		{
			get{ return dlg.DereferenceLinks; }
			set{ dlg.DereferenceLinks = value; }
		}

		public string[] FileNames
		{
			// Unlike FileName, this reads the dialog directly rather than the wrapper's field.
			get{ return dlg.FileNames; }
		}

		public string Filter
		{
			get{ return dlg.Filter; }
			set{ dlg.Filter = value; }
		}

		public int FilterIndex
		{
			get{ return dlg.FilterIndex; }
			set{ dlg.FilterIndex = value; }
		}

		public string InitialDirectory
		{
			get{ return dlg.InitialDirectory; }
			set{ dlg.InitialDirectory = value; }

		}

		public bool RestoreDirectory
		{
			get{ return dlg.RestoreDirectory; }
			set{ dlg.RestoreDirectory = value; }
		}

		public bool ShowHelp
		{
			get{ return dlg.ShowHelp; }
			set{ dlg.ShowHelp = value; }
		}

		public bool SupportMultiDottedExtensions
		{
			get{ return dlg.SupportMultiDottedExtensions; }
			set{ dlg.SupportMultiDottedExtensions = value; }
		}

		public string Title
		{
			get{ return dlg.Title; }
			set{ dlg.Title = value; }
		}

		public bool ValidateNames
		{
			get{ return dlg.ValidateNames; }
			set{ dlg.ValidateNames = value; }
		}

		public event CancelEventHandler FileOk
		{
			// Subscriptions go to the dialog itself, so handlers receive the dialog, not this
			// wrapper, as sender. Cancelling FileOk keeps the dialog open.
			add{ dlg.FileOk += value; }
			remove{ dlg.FileOk -= value; }
		}

		public object Tag
		{
			get{ return dlg.Tag; }
			set{ dlg.Tag = value; }
		}

		public event EventHandler HelpRequest
		{
			add{ dlg.HelpRequest += value; }
			remove{ dlg.HelpRequest -= value; }
		}

		public void Dispose()
		{
			// A plain method, so no using statement can call it; the caller must.
			dlg.Dispose();
		}

		public override string ToString()
		{
			return dlg.ToString();
		}

		public System.ComponentModel.ISite Site
		{
			get{ return dlg.Site; }
			set{ dlg.Site = value; }
		}

		public System.ComponentModel.IContainer Container
		{
			get{ return dlg.Container; }
		}

		public event EventHandler Disposed
		{
			add{ dlg.Disposed += value; }
			remove{ dlg.Disposed -= value; }
		}

		public object GetLifetimeService()
		{
			// Remoting lifetime members, like CreateObjRef, forward to the dialog's own
			// MarshalByRefObject implementation.
			return dlg.GetLifetimeService();
		}

		public object InitializeLifetimeService()
		{
			return dlg.InitializeLifetimeService();
		}
		#endregion
	}

	/// <summary>
	/// Same pattern as OpenFileDialogZalraNex, holding a SaveFileDialog.
	/// </summary>
	public class SaveFileDialogZalraNex
	{
		#region Construction
		/// <summary>
		/// Initialisiert eine neue Instanz der SaveFileDialogZalraNex-Klasse.
		/// </summary>
		public SaveFileDialogZalraNex()
		{
			// Same setup as the open wrapper: RestoreDirectory on, and the starting name taken
			// from the new dialog.
			dlg=new SaveFileDialog();
			dlg.RestoreDirectory=true;
			filename=dlg.FileName;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Ruft den Dateinamen ab, der im Dateidialog ausgewählt ist.
		/// Legen Sie ein Dateiname als Ausgangswert im Dateidialog.
		/// </summary>
		public string FileName
		{
			get{ return filename; }
			set{ filename=value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Zeigt das Dialogfeld an.
		/// </summary>
		public DialogResult ShowDialog()
		{
			// Pushes the stored name in, shows the dialog, copies the name back for every result
			// and then clears the dialog's name, just as the open wrapper does.
			dlg.FileName=filename;
			DialogResult res=dlg.ShowDialog();
			filename=dlg.FileName;
			dlg.FileName="";
			return res;
		}

		/// <summary>
		/// Zeigt das Dialogfeld an.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window owner)
		{
			dlg.FileName=filename;
			DialogResult res=dlg.ShowDialog(owner);
			filename=dlg.FileName;
			dlg.FileName="";
			return res;
		}
		#endregion

		#region Fields
		readonly SaveFileDialog dlg;
		private string filename;
		#endregion

		#region Members from SaveFileDialog

		public System.IO.Stream OpenFile()
		{
			// The stored name is pushed in first because the dialog's own name was cleared after
			// the last showing.
			dlg.FileName=filename;
			return dlg.OpenFile();
		}

		public void Reset()
		{
			dlg.Reset();
		}

		public bool CreatePrompt
		{
			// CreatePrompt and OverwritePrompt exist only on SaveFileDialog, whereas the open
			// wrapper instead forwards Multiselect, ReadOnlyChecked and ShowReadOnly.
			get{ return dlg.CreatePrompt; }
			set{ dlg.CreatePrompt = value; }
		}

		public bool OverwritePrompt
		{
			get{ return dlg.OverwritePrompt; }
			set{ dlg.OverwritePrompt = value; }
		}

		public bool AddExtension
		{
			get{ return dlg.AddExtension; }
			set{ dlg.AddExtension = value; }
		}

		public bool CheckFileExists
		{
			get{ return dlg.CheckFileExists; }
			set{ dlg.CheckFileExists = value; }
		}

		public bool CheckPathExists
		{
			get{ return dlg.CheckPathExists; }
			set{ dlg.CheckPathExists = value; }
		}

		public string DefaultExt
		{
			get{ return dlg.DefaultExt; }
			set{ dlg.DefaultExt = value; }
		}

		public bool DereferenceLinks
		{
			get{ return dlg.DereferenceLinks; }
			set{ dlg.DereferenceLinks = value; }
		}

		public string[] FileNames
		{
			// Read from the dialog directly, not from the wrapper's filename field.
			get{ return dlg.FileNames; }
		}

		public string Filter
		{
			get{ return dlg.Filter; }
			set{ dlg.Filter = value; }
		}

		public int FilterIndex
		{
			get{ return dlg.FilterIndex; }
			set{ dlg.FilterIndex = value; }
		}

		public string InitialDirectory
		{
			get{ return dlg.InitialDirectory; }
			set{ dlg.InitialDirectory = value; }

		}

		public bool RestoreDirectory
		{
			get{ return dlg.RestoreDirectory; }
			set{ dlg.RestoreDirectory = value; }
		}

		public bool ShowHelp
		{
			get{ return dlg.ShowHelp; }
			set{ dlg.ShowHelp = value; }
		}

		public bool SupportMultiDottedExtensions
		{
			get{ return dlg.SupportMultiDottedExtensions; }
			set{ dlg.SupportMultiDottedExtensions = value; }
		}

		public string Title
		{
			get{ return dlg.Title; }
			set{ dlg.Title = value; }
		}

		public bool ValidateNames
		{
			get{ return dlg.ValidateNames; }
			set{ dlg.ValidateNames = value; }
		}

		public event CancelEventHandler FileOk
		{
			// As in the open wrapper, handlers attach to the dialog and receive it as sender.
			add{ dlg.FileOk += value; }
			remove{ dlg.FileOk -= value; }
		}

		public object Tag
		{
			get{ return dlg.Tag; }
			set{ dlg.Tag = value; }
		}

		public event EventHandler HelpRequest
		{
			add{ dlg.HelpRequest += value; }
			remove{ dlg.HelpRequest -= value; }
		}

		public void Dispose()
		{
			// As in the open wrapper, releasing the dialog is left to an explicit call.
			dlg.Dispose();
		}

		public override string ToString()
		{
			return dlg.ToString();
		}

		public System.ComponentModel.ISite Site
		{
			get{ return dlg.Site; }
			set{ dlg.Site = value; }
		}

		public System.ComponentModel.IContainer Container
		{
			get{ return dlg.Container; }
		}

		public event EventHandler Disposed
		{
			add{ dlg.Disposed += value; }
			remove{ dlg.Disposed -= value; }
		}

		public object GetLifetimeService()
		{
			return dlg.GetLifetimeService();
		}

		public object InitializeLifetimeService()
		{
			return dlg.InitializeLifetimeService();
		}

		public System.Runtime.Remoting.ObjRef CreateObjRef(Type requestedType)
		{
			return dlg.CreateObjRef(requestedType);
		}
		#endregion
	}
}
