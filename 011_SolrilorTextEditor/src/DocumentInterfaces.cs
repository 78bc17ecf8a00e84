/*
 * Declares the contracts that tie document elements to their container. An element refers back to
 * its container, a linked element adds an integer Id, and a media element adds an untyped Media
 * object.
 */
using ICSharpCode.AvalonEdit.Document;

using Solrilor.TextEditor.Elements;
using Solrilor.Utils;
using Solrilor.Utils.Collections;

namespace Solrilor.TextEditor
{
    public interface IDocumentElement
    {
        IDocumentContainer Document { get; set; }
    }

    public interface ILinkedId : IDocumentElement
    {
        int Id { get; set; }        
    }

    public interface IMedia : ILinkedId, IDocumentElement
    {
        object Media { get; set;  }
    }

    public interface IDocumentContainer
    {
        /// <summary>
        /// This returns object rather than a specific element type, so the caller must cast the
        /// result.
        /// </summary>
        object FindElement(int id);

        ListWithEvents<IMedia> Medias { get; }

        int GetUniqueId();

        string GetXml();

        void SetXml(string xmlTxt);
    }

    public interface ITextEditor
    {
        TextDocument Document { get; }

        TextStyle TextStyle { get; set; }

        DimensionTree TreeHeight { get; }
    }
}
