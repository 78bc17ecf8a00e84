/*
 * Wraps a list of input color items so XmlSerializer can read and write it as one color scheme,
 * kept in the inherited _attachement field.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.ColorSystem
{
	/// <summary>
	/// Attachment to color file.
	/// </summary>
	[Serializable]
	public class ColorFileAttachement : Solrilor.Utils.FileAttachement<List<InputColorItem>>
	{
		/// <summary>
		/// Flattens the list, so each item appears as a ColorScheme element directly under the
		/// root; renaming it breaks existing scheme files.
		/// </summary>
		[XmlElement("ColorScheme", typeof(List<InputColorItem>))]
		public List<InputColorItem> Attachement
		{
			get { return _attachement; }
			// Stores the caller's list reference itself, so later changes to that list show
			// through here.
			set { _attachement = value; }
		}
	}
}
