/*
 * Carries the current and proposed title for CloseContainer.TextChanging; a handler sets the
 * inherited Cancel to make the container keep its old text.
 */
using System.ComponentModel;

namespace Solrilor.Controls.Containers
{
    public class TextChangingEvent:CancelEventArgs
    {
        /// <summary>
        /// Both values are fixed here; their setters are private.
        /// </summary>
        public TextChangingEvent(string textBefore, string text)
        {
            TextBefore = textBefore;
            Text = text;
        }

        private string _textBefore;
        public string TextBefore
        {
            get
            {
                return _textBefore;
            }
            private set
            {
                _textBefore = value;
            }
        }
        private string _text;
        public string Text
        {
            get
            {
                return _text;
            }
            private set
            {
                _text = value;
            }
        }
    }
}
