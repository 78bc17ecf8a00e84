/*
 * List view row for a template file that keeps the file's path, a description and the owning
 * ListView. Its text and its string form are both the file name without extension, taken from the
 * path.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Solrilor.Skeletons.UserInterface
{
	public class TemplateItem : ListViewItem, IDisposable
	{
		private ListView _listView;
		private string _filepath;
		private string _description;

		// -----------------------------------------------------------------------------
		public TemplateItem(string filepath, string description, ListView listView)
		{
			Filepath = filepath;
			Description = description;
			ListViewControl = listView;

			// Every item uses the first image of the list view's image list.
			ImageIndex = 0;
		}

		// -----------------------------------------------------------------------------
		public string Filepath
		{
			get
			{
				return _filepath;
			}
			private set
			{
				_filepath = value;
				// Text follows the path, e.g. C:\T\Empty.zip shows as Empty.
				Text = Path.GetFileNameWithoutExtension(_filepath);
			}
		}

		// -----------------------------------------------------------------------------
		public string Description
		{
			get
			{
				return _description;
			}
			private set
			{
				_description = value;
			}
		}

		// -----------------------------------------------------------------------------
		public ListView ListViewControl
		{
			get
			{
				return _listView;
			}
			private set
			{
				_listView = value;
			}
		}

		// -----------------------------------------------------------------------------
		public void Dispose()
		{

		}

		// -----------------------------------------------------------------------------
		public override string ToString()
		{
			return Path.GetFileNameWithoutExtension(_filepath);
		}
	}
}
