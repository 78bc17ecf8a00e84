using Solrilor.Utils;

namespace Solrilor.UpdateInstaller
{
    /// <summary>
    /// What the installer is asked to install: the version, where its package is downloaded from,
    /// and which application it goes to. Synchronize marks the installer's own update, after which
    /// the new installer is started with the original request.
    /// </summary>
    internal class InstallArguments
    {
        public InstallArguments(string version, UpdateType updateType, string description, string downloadUrl, string applicationPath,
            string applicationExecutable, bool is64Bit, string developmentType, bool synchronize)
        {
            Version = version;
            UpdateType = updateType;
            Description = description;
            DownloadUrl = downloadUrl;
            ApplicationPath = applicationPath;
            ApplicationExecutable = applicationExecutable;
            Is64Bit = is64Bit;
            DevelopmentType = developmentType;
            Synchronize = synchronize;
        }

        public string Version { get; }
        public UpdateType UpdateType { get; }
        public string Description { get; }
        public string DownloadUrl { get; }
        public string ApplicationPath { get; }
        public string ApplicationExecutable { get; }
        public bool Is64Bit { get; }
        public string DevelopmentType { get; }
        public bool Synchronize { get; }

        /// <summary>
        /// The command line that hands this request to another installer process, in the
        /// key=value form Program.Main parses.
        /// </summary>
        public string ToCommandLine()
        {
            return string.Format("\"version={0}\" \"updateType={1}\" \"description={2}\" \"downloadUrl={3}\" \"applicationPath={4}\" \"applicationExecutable={5}\" \"is64Bit={6}\" \"developmentType={7}\"",
                Version, UpdateType, Description, DownloadUrl, ApplicationPath, ApplicationExecutable, Is64Bit, DevelopmentType);
        }
    }
}
