using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Solrilor.Mathematic;
using Solrilor.Utils.Win32.Dialog;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl.AutoSequence
{
	/// <summary>
	/// TAS-program. Represented as list of <see cref="TASRec"/> command records.
	/// </summary>
	public class TAutoSeq : IEquatable<TAutoSeq>
	{
		private List<TASRec> a = new List<TASRec>();

		/// <summary>
		/// Clears...
		/// </summary>
		public void Clear()
		{
			this.a.Clear();
		}

		/// <summary>
		/// Gets the number of commands.
		/// </summary>
		public int Count
		{
			get
			{
				return this.a.Count;
			}
		}

		/// <summary>
		/// Adds a command to the end of the list.
		/// </summary>
		/// <param name="item"></param>
		public void Add(TASRec item)
		{
			this.a.Add(item);
		}

		/// <summary>
		/// The indexer. Get gets a command record. Set replaces a command record.
		/// </summary>
		/// <param name="index">The 0 based index into the list of commands.</param>
		/// <returns></returns>
		public TASRec this[int index]
		{
			get { return this.a[index]; }
			set { this.a[index] = value; }
		}

        /// <summary>
        /// Load from another program
        /// </summary>
        /// <param name="other"></param>
        public void CopyFrom(TAutoSeq other)
        {
            this.Clear();
            for (var i = 0; i < other.Count; ++i)
                this.Add(other[i]);
        }

		/// <summary>
		/// Loads a file in TAS-format.
		/// </summary>
		/// <param name="filename">The file to load.</param>
		public void Load(string filename)
		{
			this.Clear();
			using (TextReader r = new StreamReader(filename))
			{
				for (;;)
				{
					string line = r.ReadLine();
					// ReadLine returns null only at end of file; empty lines come back as "" and
					// fail to parse.
					if (line == null) break; //file is finished
					TASRec rec;
					bool isValid = TASRec.TryParse(line, out rec);
					// Unparsable lines are skipped silently rather than reported.
					if (isValid && rec.Command != TAutoSeqCmd.AutoSequenceEmpty)
					{
						this.a.Add(rec);
					}
				}
			}
		}

        /// <summary>
        /// Loads sequences from string
        /// </summary>
        /// <param name="commands">string with sequences</param>
        public void LoadSequences(string commands)
        {
            // A null or empty input leaves the current program untouched instead of clearing it.
            if (String.IsNullOrEmpty(commands))
                return;
            this.Clear();

            // Splitting only on '\n' leaves a trailing '\r' on CRLF input; the grammar tolerates
            // it as trailing whitespace.
            var lines = commands.Split(new char[] { '\n' });
            foreach (var line in lines)
            {
                TASRec rec;
                bool isValid = TASRec.TryParse(line, out rec);
                if (isValid && rec.Command != TAutoSeqCmd.AutoSequenceEmpty)
                    this.a.Add(rec);
            }
        }

		/// <summary>
		/// Saves an existing TAS-program in TAS-format.
		/// </summary>
		/// <param name="filename">The filename the program is saved to.</param>
		public void Save(string filename)
		{
            if (String.IsNullOrEmpty(filename))
                return;
            try
            {
                using (TextWriter w = new StreamWriter(filename))
                {
                    foreach (TASRec rec in a)
                    {
                        // Empty records are skipped so a saved file never contains the bare Empty
                        // keyword line.
                        if (rec.Command != TAutoSeqCmd.AutoSequenceEmpty)
                        {
                            w.WriteLine(rec.ToString());
                        }
                    }
                }
            }
            catch(UnauthorizedAccessException e)
            {
                // Only access-denied errors are shown to the user; other I/O errors propagate to
                // the caller.
                MsgBox.Show(e.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
		}

		/// <summary>
		/// Converts the TAS-program to the program string.
		/// </summary>
		/// <returns>The converted TAS-program.</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (TASRec rec in a)
			{
				sb.Append(rec.ToString());
				sb.Append("\n");
			}
			return sb.ToString();
		}

		public override int GetHashCode()
		{
			// The hash depends only on the number of commands, so equal programs hash alike.
			return a.Count;
		}

		public bool Equals(TAutoSeq other)
		{
			if (this == (object)other) return true;
			if ((object)other == null) return false;
			if (a.Count != other.a.Count) return false;
			for (int i = 0; i < a.Count; i++)
				if (a[i] != other.a[i]) return false;
			return true;
		}

		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			return Equals(obj as TAutoSeq);
		}

		public static bool operator ==(TAutoSeq lhs, TAutoSeq rhs)
		{
			if (((object)lhs) == null) return ((object)rhs) == null;
			return lhs.Equals(rhs);
		}

		public static bool operator !=(TAutoSeq lhs, TAutoSeq rhs)
		{
			return !(lhs == rhs);
		}
	}
}
