using System;

namespace Solrilor.Utils
{
    /// <summary>
    /// Edition of the running program. Parts switch features on or off by it.
    /// </summary>
    public enum ApplicationVersionType
    {
        /// <summary>The full program; the edition until the host sets another.</summary>
        Full,
        Standard,
        Basis,
        Light,
        Viewer,
        FREE,
        PROFESSIONAL,
        Ultimate,
        Presentation,
        LabExpert,
        RFFence,
        Store,
        Applet,
        Soloist,
        MaterialModelling,
        DesignAnalysisLight,
    }

    /// <summary>
    /// Carries the edition the program changed to.
    /// </summary>
    public class ApplicationEventArgs : EventArgs
    {
        public ApplicationEventArgs(ApplicationVersionType versionType)
        {
            VersionType = versionType;
        }

        public ApplicationVersionType VersionType { get; private set; }
    }

    /// <summary>
    /// Holds the edition of the running program and tells when the host changes it.
    /// </summary>
    public class ApplicationVersion
    {
        private static readonly ApplicationVersion _instance = new ApplicationVersion();
        private ApplicationVersionType _versionType = ApplicationVersionType.Full;

        private ApplicationVersion()
        {
        }

        public static ApplicationVersion Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Raised after VersionType changed to another value.
        /// </summary>
        public event EventHandler<ApplicationEventArgs> ApplicationVersionTypeChanged;

        public ApplicationVersionType VersionType
        {
            get { return _versionType; }
            set
            {
                if (_versionType == value)
                    return;
                _versionType = value;
                ApplicationVersionTypeChanged?.Invoke(this, new ApplicationEventArgs(value));
            }
        }
    }
}
