/*
 * Holds a board identifier and a URL as bindable properties. Each setter delegates to the base
 * class's SetProperty with a reference to its backing field.
 */
using Solrilor.Utils;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class LinkSettings : NotifyPropertyChangedBase
    {
        #region Constructors
        public LinkSettings()
        {
        }

        /// <summary>
        /// The first argument becomes BoardIdentifier. Both values are assigned through the
        /// properties, so SetProperty runs during construction as well.
        /// </summary>
        public LinkSettings(string linkedInput, string url)
        {
            BoardIdentifier = linkedInput;
            Url = url;
        }
        #endregion

        #region Members
        private string _boardIdentifier;
        private string _url;
        #endregion

        #region Properties
        public string BoardIdentifier
        {
            get
            {
                return _boardIdentifier;
            }
            set
            {
                SetProperty(ref _boardIdentifier, value);
            }
        }

        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                SetProperty(ref _url, value);
            }
        }
        #endregion
    }
}
