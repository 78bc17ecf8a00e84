/*
 * Applies per-character text styles to each visual line. It walks the line in runs of equal style
 * from the text area's CharacterStyleList and assigns each run's style to the visual text elements
 * inside that run.
 */
using Solrilor.Utils;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Utils;

namespace Solrilor.TextEditor.Elements
{
    public class ColorizeTextStyleDocument : DocumentColorizingTransformer
    {
        protected override void ColorizeLine(DocumentLine line)
        {
            {
                int start = line.Offset;
                while (start < line.EndOffset)
                {
                    // смотрим stylelen 
                    CompressingTreeList<TextStyle> characterStyles = CurrentContext.TextArea.CharacterStyleList;
                    int startOfRun = characterStyles.GetStartOfRun(start);
                    if (startOfRun < line.Offset)
                    {
                        startOfRun = line.Offset;
                    }
                    int endOfRun = characterStyles.GetEndOfRun(startOfRun);

                    // The elements get the result of Copy, not the entry stored in the list.
                    TextStyle style = characterStyles[startOfRun].Copy();

                    if (endOfRun > line.EndOffset)
                        endOfRun = line.EndOffset;
                    ChangeLinePart(startOfRun,
                                   endOfRun,
                                   item =>
                                   {
                                       if (item is VisualTextElement)
                                       {
                                           var textElement = (VisualTextElement)item;
                                           textElement.TextStyle = style;
                                       }
                                   });

                    start = endOfRun;
                }
            }
        }
    }
}
