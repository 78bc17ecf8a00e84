/*
 * Saves the editor's text, per-character styles, line alignments and images as XML, and rebuilds
 * them from it. GetXml walks runs of lines with equal alignment and writes each run as a para
 * element. The lexer splits that para's style runs into br, tab and tsf (styled text) children,
 * and images follow as Base64 element nodes. SetXml reads that shape back: it rebuilds the media
 * list, the text, one style entry per character and each line's alignment, with the style and
 * alignment lists' events suspended until the end. Media added to Medias get an id, and any image
 * they hold is kept as bytes in _images, which both methods use.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Utils;
using Solrilor.TextEditor.Elements;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Lexer;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace Solrilor.TextEditor
{
	public class ReadWriteXmlDocument : IDocumentContainer
	{
		/// <summary>
		/// These names define the XML format that GetXml writes and SetXml reads. Child elements
		/// and style attributes are matched in any case, but the root, document, text and elements
		/// nodes must match exactly.
		/// </summary>
		private const string rootTag = "container";
		private const string documentTag = "document";
		private const string textTag = "text";
		private const string formatTag = "format";
		private const string elementsTag = "elements";
		private const string textStyleTag = "tsf";
		private const string paragraphTag = "para";
		private const string newLineTag = "br";
		private const string tabTag = "tab";
		private const string familyNameAttr = "famname";
		private const string sizeAttr = "size";
		private const string styleAttr = "style";
		private const string fColAttr = "fcol";
		private const string bColAttr = "bcol";
		private const string alignAttr = "align";
		private const string elementTag = "element";
		private const string idAttr = "id";
		private const string typeAttr = "type";

		private TextEditor _editor;
		private ListWithEvents<IMedia> _medias = new ListWithEvents<IMedia>();
		/// <summary>
		/// Nodes of the current _xmlDocument. InitializeXmlDocument sets them for writing, and
		/// SetXml looks up root, document, text and elements.
		/// </summary>
		private XmlNode _rootNode;
		private XmlNode _documentNode;
		private XmlNode _textNode;
		private XmlNode _formatNode;
		private XmlNode _mediasNode;
		private XmlDocument _xmlDocument = new XmlDocument();
		/// <summary>
		/// Configured once in the constructor; GetXml uses it to split each style run into newline,
		/// tab and text tokens.
		/// </summary>
		private ProgrammableLexer<TokenType> _lexer = new ProgrammableLexer<TokenType>();
		/// <summary>
		/// The images of the document by media id, as stored in the "elements" node.
		/// </summary>
		private Dictionary<int, byte[]> _images = new Dictionary<int, byte[]>();

		public ReadWriteXmlDocument(TextEditor editor)
		{
			_editor = editor;
			// Every media added to the list passes through _medias_ListChanged.
			_medias.SuspendableListChanged += _medias_ListChanged;
			// Splits text into tokens: "\r" optionally followed by "\n", or a lone "\n" (the line
			// break under Mono on Linux), becomes one newline token, each tab its own token, and any
			// other run of characters one text token.
			_lexer.BeginRecording = (ref TokenType recState, char character, ref int index) =>
			{
				switch (recState)
				{
					case TokenType.None:
						if (character.Equals('\r'))
						{
							recState = TokenType.Newline;
							return RecordingState.Recording;
						}
						else if (character.Equals('\n'))
						{
							recState = TokenType.Newline;
							return RecordingState.AddCurrentCharacterAndStopRecording;
						}
						else if (character.Equals('\t'))
						{
							recState = TokenType.Tabulator;
							return RecordingState.AddCurrentCharacterAndStopRecording;
						}
						else
						{
							recState = TokenType.Text;
							return RecordingState.DoNotRecordCurrentCharacter;
						}
					// A "\r" has been seen. A following "\n" completes one CRLF newline token; any
					// other character switches the state to Text while still recording.
					case TokenType.Newline:
						if (character.Equals('\n'))
						{
							recState = TokenType.Newline;
							return RecordingState.AddCurrentCharacterAndStopRecording;
						}
						else
						{
							recState = TokenType.Text;
							return RecordingState.Recording;
						}
					case TokenType.Text:
						if (character.Equals('\r') || character.Equals('\n') || character.Equals('\t'))
						{
							index--;
							recState = TokenType.Text;
							return RecordingState.AddCurrentCharacterAndStopRecording;
						}
						return RecordingState.DoNotRecordCurrentCharacter;
					default:
						throw new NotImplementedException("Recording state not recognized");
				}
			};
		}

		public ListWithEvents<IMedia> Medias
		{
			get { return _medias; }
		}

		public TextDocument Document
		{
			get { return _editor.Document; }
		}

		public CompressingTreeList<TextStyle> CharacterStyleList
		{
			get { return _editor.CharacterStyleList; }
		}

		public CompressingTreeList<LineAlignment> LineAlignmentList
		{
			get { return _editor.LineAlignmentList; }
		}

		/// <summary>
		/// A media added by the editor gets this container and a new id; its image is kept for
		/// GetXml.
		/// </summary>
		private void _medias_ListChanged(object sender, ListChangedEventArgs<IMedia> e)
		{
			if (e.ChangeType != ChangeType.AddItem)
				return;

			IMedia item = e.Item;
			item.Document = this;
			item.Id = GetUniqueId();
			var image = item.Media as Image;
			// Media whose content is not an Image get an id but no stored bytes, so FindElement
			// returns null for them and GetXml does not write them.
			if (image != null)
				_images[item.Id] = ImageHelper.ImageToByteArray(image);
		}

		/// <summary>
		/// Returns the image stored under id, decoded anew, or null.
		/// </summary>
		public object FindElement(int id)
		{
			byte[] buffer;
			if (_images.TryGetValue(id, out buffer))
				return ImageHelper.ByteArrayToImage(buffer);
			return null;
		}

		/// <summary>
		/// 0 for the first image, otherwise one more than the largest id.
		/// </summary>
		public int GetUniqueId()
		{
			// Example: with ids 0, 1 and 5 stored, maxId ends at 5 and 6 is returned; ids freed
			// below the maximum are not reused.
			int maxId = -1;
			foreach (int id in _images.Keys)
				maxId = Math.Max(maxId, id);
			return maxId + 1;
		}

		private void InitializeXmlDocument()
		{
			_rootNode = _xmlDocument.CreateElement(rootTag);
			_xmlDocument.AppendChild(_rootNode);

			_documentNode = _xmlDocument.CreateElement(documentTag);
			_rootNode.AppendChild(_documentNode);

			_textNode = _xmlDocument.CreateElement(textTag);
			_documentNode.AppendChild(_textNode);

			_formatNode = _xmlDocument.CreateElement(formatTag);
			_documentNode.AppendChild(_formatNode);

			_mediasNode = _xmlDocument.CreateElement(elementsTag);
			_rootNode.AppendChild(_mediasNode);
		}

		public string GetXml()
		{
			// A new XmlDocument on each call keeps nodes from earlier calls out of the output.
			_xmlDocument = new XmlDocument();
			InitializeXmlDocument();
			string text = Document.Text;

			int line = 0;
			int currentOffset = 0;

			XmlNode lastTextNode = null;

			// line jumps a whole run of equal alignment at a time, so each para element covers one
			// or more consecutive lines.
			while (line < LineAlignmentList.Count)
			{
				int lineStart = LineAlignmentList.GetStartOfRun(line);
				int lineEnd = LineAlignmentList.GetEndOfRun(lineStart);

				lastTextNode = _xmlDocument.CreateElement(paragraphTag);
				CreateAttribute(lastTextNode, alignAttr, LineAlignmentList[lineStart]);
				_textNode.AppendChild(lastTextNode);

				DocumentLine startDocumentLine = Document.Lines[lineStart];
				DocumentLine lineEndDocumentLine = Document.Lines[lineEnd - 1];

				int minOffset = startDocumentLine.Offset;
				// EndOffset stops before the line's delimiter, and currentOffset is not reset. So
				// the break after a paragraph is written at the start of the next one, which then
				// opens with a br.
				int maxOffset = lineEndDocumentLine.EndOffset;
				while (currentOffset < maxOffset)
				{
					// A style run can start before currentOffset or end past the paragraph, so
					// both ends are clamped. Example: a style run over 5–20 with currentOffset 10
					// and maxOffset 12 gives runText for 10–12, and the next paragraph picks up
					// the rest.
					int runStartsAt = CharacterStyleList.GetStartOfRun(currentOffset);
					if (runStartsAt < currentOffset)
						runStartsAt = currentOffset;
					int runEndsAt = CharacterStyleList.GetEndOfRun(runStartsAt);
					if (runEndsAt > maxOffset)
						runEndsAt = maxOffset;

					TextStyle currentStyle = CharacterStyleList[runStartsAt];

					string runText = text.Substring(runStartsAt, runEndsAt - runStartsAt);

					// One style run can hold several tokens and so give several tsf, br and tab
					// nodes; every tsf node carries the run's full style.
					foreach (ILexerElement<TokenType> element in _lexer.Parse(runText))
					{
						switch (element.TokenType)
						{
							case TokenType.Newline:
								XmlNode newLine = _xmlDocument.CreateElement(newLineTag);
								lastTextNode.AppendChild(newLine);
								break;
							case TokenType.Tabulator:
								XmlNode tab = _xmlDocument.CreateElement(tabTag);
								lastTextNode.AppendChild(tab);
								break;
							case TokenType.Text:
								XmlNode segment = _xmlDocument.CreateElement(textStyleTag);
								CreateAttribute(segment, familyNameAttr, currentStyle.FontDescription.FamilyName);
								CreateAttribute(segment, sizeAttr, currentStyle.FontDescription.Size);
								CreateAttribute(segment, styleAttr, currentStyle.FontDescription.Style);
								// Colors are stored as signed ARGB integers, which ReadTextStyle
								// turns back into colors with Color.FromArgb.
								CreateAttribute(segment, fColAttr, currentStyle.ForeColor.ToArgb());
								CreateAttribute(segment, bColAttr, currentStyle.BackColor.ToArgb());
								segment.InnerText = element.Text;
								lastTextNode.AppendChild(segment);
								break;
						}
					}

					currentOffset = runEndsAt;
				}

				line = lineEnd;
			}

			// Images are written as Base64 text, one "element" node each.
			foreach (KeyValuePair<int, byte[]> image in _images)
			{
				XmlNode elementNode = _xmlDocument.CreateElement(elementTag);
				CreateAttribute(elementNode, idAttr, image.Key);
				CreateAttribute(elementNode, typeAttr, "image");
				elementNode.InnerText = Convert.ToBase64String(image.Value);
				_mediasNode.AppendChild(elementNode);
			}

			var settings = new XmlWriterSettings();
			// Entitize writes any line-break characters left in text or attribute values as
			// character references, so reading does not normalize them.
			settings.NewLineHandling = NewLineHandling.Entitize;
			using (StringWriter stw = new StringWriter())
			using (XmlWriter xtw = XmlWriter.Create(stw, settings))
			{
				_xmlDocument.WriteTo(xtw);
				xtw.Flush();
				return stw.GetStringBuilder().ToString();
			}
		}

		public void SetXml(string xmlTxt)
		{
			try
			{
				// The flag stays raised for the whole load. The finally block lowers it and
				// resumes both lists' events, even when parsing throws.
				_editor.TextArea.UpdateCharacterStyleList = true;
				XmlReaderSettings settings = new XmlReaderSettings();
				StringReader stringReader = new StringReader(xmlTxt);
				XmlReader xmlReader = XmlReader.Create(stringReader, settings);

				_xmlDocument = new XmlDocument();
				// Keeps whitespace-only text in tsf nodes. Whitespace nodes between elements also
				// become children, but they match no tag below and are skipped.
				_xmlDocument.PreserveWhitespace = true;
				_xmlDocument.Load(xmlReader);

				// SelectSingleNode matches these names exactly. If root, document or text is
				// missing, the next member access on null throws, and the finally block still
				// runs.
				_rootNode = _xmlDocument.SelectSingleNode(rootTag);

				_documentNode = _rootNode.SelectSingleNode(documentTag);

				_textNode = _documentNode.SelectSingleNode(textTag);

				// The images come back as media under their stored ids; ImageMedia reads them
				// through FindElement.
				_mediasNode = _rootNode.SelectSingleNode(elementsTag);
				_images.Clear();
				// The add handler would give each media a new id from GetUniqueId. Events are
				// suspended while the media are re-added with their stored ids and the container
				// already set.
				_medias.SuspendEvents();
				_medias.Clear();
				if (_mediasNode != null)
				{
					foreach (XmlNode node in _mediasNode.SelectNodes(elementTag + "[@" + typeAttr + "='image']"))
					{
						// An image element without a numeric id attribute, or with invalid Base64,
						// throws here.
						int id = int.Parse(node.Attributes[idAttr].Value);
						_images[id] = Convert.FromBase64String(node.InnerText);
						_medias.Add(new ImageMedia(null) { Document = this, Id = id });
					}
				}
				_medias.ResumeEvents();

				// offset is the length of the text built so far, and so the index of the next
				// style entry; each character appended to sb gets exactly one CharacterStyleList
				// entry.
				int offset = 0;
				StringBuilder sb = new StringBuilder();
				// Maps a (start, end) offset pair to its para's alignment. Lines are only known
				// once Document.Text is set, so alignments are applied in a second pass.
				Dictionary<Point, LineAlignment> lineAlignmentSegments = new Dictionary<Point, LineAlignment>();

				CharacterStyleList.SuspendEvents();
				LineAlignmentList.SuspendEvents();
				CharacterStyleList.Clear();
				LineAlignmentList.Clear();

				// The format node is not read.
				foreach (XmlNode lineNode in _textNode.ChildNodes)
				{
					int startLineOffset = offset;
					// Line breaks and tabs take the style of the last tsf in this para, or the
					// editor's current style if no tsf has come yet.
					TextStyle currentTextStyle = _editor.TextStyle.Copy();

					LineAlignment currentAlignment = ReadLineAlignment(lineNode);
					bool addCurrentAlignment = false;
					
					foreach (XmlNode node in lineNode.ChildNodes)
					{
						if (node.Name.Equals(textStyleTag, StringComparison.OrdinalIgnoreCase))
						{
							TextStyle currentStyle = ReadTextStyle(node);
							currentTextStyle = currentStyle;

							string txt = node.InnerText;

							sb.Append(txt);

							int txtLength = txt.Length;

							for (int p = offset; p < offset + txtLength; p++)
								CharacterStyleList.Add(currentStyle);

							// Marks that this line has text, so the next br closes an alignment
							// segment for it.
							addCurrentAlignment = true;

							offset += txtLength;
						}
						else if (node.Name.Equals(newLineTag, StringComparison.OrdinalIgnoreCase))
						{
							// Breaks are rebuilt as Environment.NewLine whatever delimiter was
							// saved.
							sb.Append(Environment.NewLine);

							int txtLength = Environment.NewLine.Length;

							for (int p = offset; p < offset + txtLength; p++)
								CharacterStyleList.Add(currentTextStyle);

							if (addCurrentAlignment)
							{
								lineAlignmentSegments.Add(new Point(startLineOffset, offset), currentAlignment);
								addCurrentAlignment = false;
							}

							// Example: a para that opens with a br at offset 2 and then holds "cd"
							// moves startLineOffset to 4, so its closing segment (4, 6) covers
							// only the second line.
							startLineOffset += txtLength;
							offset += txtLength;
						}
						else if (node.Name.Equals(tabTag, StringComparison.OrdinalIgnoreCase))
						{
							sb.Append('\t');
							int txtLength = 1;
							for (int p = offset; p < offset + txtLength; p++)
								CharacterStyleList.Add(currentTextStyle);
							offset += txtLength;
						}
					}

					// Every para adds its closing segment, even one with no text.
					lineAlignmentSegments.Add(new Point(startLineOffset, offset), currentAlignment);
				}

				// The text is set once, after the style list already holds one entry for each of
				// its characters.
				Document.Text = sb.ToString();

				foreach (Point point in lineAlignmentSegments.Keys)
				{
					LineAlignment alignment = lineAlignmentSegments[point];
					int startOffset = point.X;
					int endOffset = point.Y;

					// LineNumber is 1-based, hence index = i - 1 below; an end offset at a line's
					// end maps to that line.
					int firstLine = Document.GetLineByOffset(startOffset).LineNumber;
					int lastLine = Document.GetLineByOffset(endOffset).LineNumber;

					for (int i = firstLine; i <= lastLine; i++)
					{
						int index = i - 1;
						// Lines beyond the list's current count are inserted, so the list grows as
						// segments are applied.
						if (index < LineAlignmentList.Count)
							LineAlignmentList[index] = alignment;
						else
							LineAlignmentList.Insert(index, alignment);
					}
				}
			}
			finally
			{
				_editor.TextArea.UpdateCharacterStyleList = false;
				CharacterStyleList.ResumeEvents();
				LineAlignmentList.ResumeEvents();
			}
		}

		private LineAlignment ReadLineAlignment(XmlNode node)
		{
			// Left when the para has no align attribute; the attribute name is matched in any
			// case.
			LineAlignment lineAlignment = LineAlignment.Left;

			foreach (XmlAttribute attr in node.Attributes)
			{
				string name = attr.Name.ToLower();
				if (name == alignAttr)
				{
					lineAlignment = LineAlignment.Left;
					Enum.TryParse(attr.Value, out lineAlignment);
				}
			}

			return lineAlignment;
		}

		private TextStyle ReadTextStyle(XmlNode node)
		{
			// Missing attributes keep these defaults: empty family, size -1, regular style and
			// Color.Empty for both colors. An unparsable size becomes 0 through TryParse.
			string familyName = "";
			float size = -1;
			FontStyle style = FontStyle.Regular;
			Color foreColor = Color.Empty;
			Color backColor = Color.Empty;

			foreach (XmlAttribute attr in node.Attributes)
			{
				switch (attr.Name.ToLower())
				{
					case familyNameAttr:
						familyName = attr.Value;
						break;
					case sizeAttr:
						float.TryParse(attr.Value, out size);
						break;
					case styleAttr:
						// Enum.Parse accepts the comma-separated flag names that
						// FontStyle.ToString writes, such as "Bold, Italic"; an unknown name
						// throws.
						style = (FontStyle)Enum.Parse(typeof(FontStyle), attr.Value);
						break;
					case fColAttr:
						foreColor = Color.FromArgb(int.Parse(attr.Value));
						break;
					case bColAttr:
						backColor = Color.FromArgb(int.Parse(attr.Value));
						break;
					default:
						// Any attribute other than the five that GetXml writes makes loading fail.
						throw new NotImplementedException("Attribute name not recognized");
				}
			}

			return new TextStyle(new FontDescription(familyName, size, style), foreColor, backColor);
		}

		private void CreateAttribute<T>(XmlNode node, string name, T value)
		{
			XmlAttribute a = _xmlDocument.CreateAttribute(name);
			// Enums are written by name and numbers by ToString in the current culture, which
			// ReadTextStyle and ReadLineAlignment parse back.
			a.Value = value.ToString();
			node.Attributes.Append(a);
		}

		/// <summary>
		/// None is the lexer's starting state; GetXml writes nodes only for Text, Newline and
		/// Tabulator tokens.
		/// </summary>
		public enum TokenType
		{
			None,
			Text,
			Newline,
			Tabulator
		}
	}
}
