using System.Collections.Generic;
using System.Globalization;
using Solrilor.Utils;

namespace Solrilor.Experiment
{
    /// <summary>
    /// The settings of an experiment set, kept as Settings.xml in its archive. A changed property
    /// is written back into the archive at once.
    /// </summary>
    public class ExperimentSetSettings : NotifyPropertyChangedBase
    {
        private bool _isProtected;
        private bool _isFinalized;
        private bool _externalsIncluded;
        private string _password;
        private string _author;
        private string _creator;

        /// <summary>
        /// A protected set refuses changes to its contents.
        /// </summary>
        public bool IsProtected
        {
            get { return _isProtected; }
            set { SetProperty(ref _isProtected, value); }
        }

        /// <summary>
        /// A finalized set cannot be overwritten.
        /// </summary>
        public bool IsFinalized
        {
            get { return _isFinalized; }
            set { SetProperty(ref _isFinalized, value); }
        }

        /// <summary>
        /// The data, formulas and folders the set refers to are inside the archive.
        /// </summary>
        public bool ExternalsIncluded
        {
            get { return _externalsIncluded; }
            set { SetProperty(ref _externalsIncluded, value); }
        }

        /// <summary>
        /// MD5 hash of the password that lifts the protection.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public string Author
        {
            get { return _author; }
            set { SetProperty(ref _author, value); }
        }

        /// <summary>
        /// Product name of the program that created the set.
        /// </summary>
        public string Creator
        {
            get { return _creator; }
            set { SetProperty(ref _creator, value); }
        }

        public List<LocalizableDescription> LocalizableDescriptions { get; set; } = new List<LocalizableDescription>();

        /// <summary>
        /// Formulas and batch files run on events of the program, such as "ExperimentSetCreated".
        /// </summary>
        public List<EventDescription> Events { get; set; } = new List<EventDescription>();

        /// <summary>
        /// The description in the culture's language: the one for the culture itself, else one for
        /// its language, else the first; empty when there is none.
        /// </summary>
        public string GetDescription(CultureInfo culture)
        {
            LocalizableDescription found = LocalizableDescriptions.Find(item => item.Culture == culture.Name)
                ?? LocalizableDescriptions.Find(item => item.Culture != null && item.Culture.Split('-')[0] == culture.TwoLetterISOLanguageName)
                ?? (LocalizableDescriptions.Count > 0 ? LocalizableDescriptions[0] : null);
            return found != null ? found.Description : "";
        }
    }

    /// <summary>
    /// A description of an experiment set in one language (culture name such as "en-US").
    /// </summary>
    public class LocalizableDescription
    {
        public string Culture { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// A formula (.for) or batch file run when one of the named events of the program happens.
    /// </summary>
    public class EventDescription
    {
        public List<string> EventIdentifiers { get; set; } = new List<string>();

        /// <summary>
        /// Relative paths start at the experiment folder.
        /// </summary>
        public string Filepath { get; set; }

        public string Arguments { get; set; }

        public string XmlData { get; set; }
    }
}
