/*
 * Asks how many rows or columns to insert or append. Setting Mode retitles the form, relabels the
 * prompt and puts "1" in the count box; the box's TextChanged handler keeps Count in step with
 * every edit, so callers read Count after the dialog closes with OK.
 */
using System;
using System.Windows.Forms;

namespace Solrilor.ScalarTables.ScalarTableA {
	/// <summary>
	/// Summary description for AddDialog.
	/// </summary>
	public partial class AddDialog : Form {
		public enum AddMode {
			InsertRow = 0,
			AppendRow = 1,
			InsertCol = 2,
			AppendCol = 3
		}

		private uint count;

		public AddDialog() {
			InitializeComponent();
		}

		#region Custom Properties

		public uint Count {
			get { return count; }
		}

		public AddMode Mode {
			set {
				switch(value) {
					case AddMode.AppendCol:
						Text = @"Append Col";
						lblDesc.Text = @"Cols to append:";
						txtCount.Text = @"1";
						break;
					case AddMode.AppendRow:
						Text = @"Append Row";
						lblDesc.Text = @"Rows to append:";
						txtCount.Text = @"1";
						break;
					case AddMode.InsertCol:
						Text = @"Insert Col";
						lblDesc.Text = @"Cols to insert:";
						txtCount.Text = @"1";
						break;
					case AddMode.InsertRow:
						Text = @"Insert Row";
						lblDesc.Text = @"Rows to insert:";
						txtCount.Text = @"1";
						break;
					default:
						// Any value outside the four named members, such as (AddMode)7, throws.
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		#endregion

		#region Event Handlers

		private void AddDialog_Load(object sender, EventArgs e) {
		}

		private void txtCount_TextChanged(object sender, EventArgs e) {
			uint result = 0;
			// uint.TryParse rejects negatives, decimals and values above uint.MaxValue, so "-1" or
			// "2.5" leave Count at 0 and show the error icon.
			if(uint.TryParse(txtCount.Text, out result)) {
				count = result;
				errorProvider1.SetError(txtCount, null);
			}
			else {
				count = 0;
				errorProvider1.SetError(txtCount, @"Invalid Entry");
			}
		}

		#endregion
	}
}
