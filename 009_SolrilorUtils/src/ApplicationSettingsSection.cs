/*
 * Maps the "applicationSettings" configuration section. Each setting is stored in a private
 * child-element property registered with ConfigurationProperty. A public property reads or writes
 * that element's Url, Filepath, Path or Value. Path settings pass through
 * ConfigurationHelper.TryTranslatePath, so tags expand and relative paths are rooted at the entry
 * assembly's folder; a failed translation yields "". The Override attribute on each public
 * property decides whether ApplicationConfiguration.Update takes its value from new XML. The
 * element classes at the end describe the logo, the splash screen, the initial experiment and the
 * CopyPaths collection.
 */
using System.Configuration;

namespace Solrilor.Utils
{
    public class ApplicationSettingsSection : ConfigurationSection
    {
        /// <summary>
        /// Reads the settings from the section's raw XML; SetRawXml alone leaves the properties
        /// unchanged under Mono.
        /// </summary>
        internal void ReadXml(string xml)
        {
            // DeserializeSection overwrites the section's properties from the reader; malformed
            // XML throws, and Update does not catch it.
            using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xml)))
                DeserializeSection(reader);
        }

       /// <summary>
       /// Override(false) means Update keeps the current website. A null or empty Url falls back to
       /// a built-in default address, so this getter never returns an empty string.
       /// </summary>
       [Override(false)]
        public string Website
        {
            get
            {
                string website = WebsiteElement.Url;
                if (string.IsNullOrEmpty(website))
                    website = "http://www.instrumentvendor.example";
                return website;
            }
            set
            {
                WebsiteElement.Url = value;
            }
        }

        /// <summary>
        /// Although private, this property is found by ConfigurationHelper's reflection, which
        /// includes non-public members. The tag &lt;website&gt; in a path is therefore replaced by
        /// this element's ToString() text.
        /// </summary>
        [ConfigurationProperty("website")]
        private WebsiteElement WebsiteElement
        {
            get
            {
                return (WebsiteElement)this["website"];
            }
        }

        /// <summary>
        /// Unlike Website there is no fallback: an unset Url is returned exactly as stored.
        /// </summary>
        [Override(false)]
        public string BugReport
        {
            get
            {
                return BugReportElement.Url;
            }
            set
            {
                BugReportElement.Url = value;
            }
        }

        [ConfigurationProperty("bugReport")]
        private BugReportWebsiteElement BugReportElement
        {
            get
            {
                return (BugReportWebsiteElement)this["bugReport"];
            }
        }

        /// <summary>
        /// The setter stores the raw Filepath and the getter returns it translated, so a relative
        /// "logo.png" reads back joined to the entry assembly's folder. An empty Filepath
        /// translates to "".
        /// </summary>
        [Override(false)]
        public string CompanyLogo
        {
            get
            {
                if (ConfigurationHelper.TryTranslatePath(CompanyLogoElement.Filepath, out string path))
                    return path;
                return "";
            }
            set
            {
                CompanyLogoElement.Filepath = value;
            }
        }

        /// <summary>
        /// CompanyLogoElement.ToString returns Filepath, so &lt;companyLogo&gt; in another path
        /// expands to this raw path, which TranslateElementPath then translates in turn.
        /// </summary>
        [ConfigurationProperty("companyLogo")]
        private CompanyLogoElement CompanyLogoElement
        {
            get
            {
                return (CompanyLogoElement)this["companyLogo"];
            }
        }

        /// <summary>
        /// Translated the same way as CompanyLogo; Update keeps the current value.
        /// </summary>
        [Override(false)]
        public string SplashScreen
        {
            get
            {
                if (ConfigurationHelper.TryTranslatePath(SplashScreenElement.Filepath, out string path))
                    return path;
                return "";
            }
            set
            {
                SplashScreenElement.Filepath = value;
            }
        }

        [ConfigurationProperty("splashScreen")]
        private SplashScreenElement SplashScreenElement
        {
            get
            {
                return (SplashScreenElement)this["splashScreen"];
            }
        }


        /// <summary>
        /// Override(true) means Update replaces this from the new XML. The getter returns "" when
        /// translation fails, so callers cannot tell a failure from an unset path.
        /// </summary>
        [Override(true)]
        public string ExperimentPath
        {
            get
            {
                if (ConfigurationHelper.TryTranslatePath(ExperimentPathElement.Path, out string path))
                    return path;
                return "";
            }
            // Update copies the getter's translated result through this setter, so after an Update
            // the stored value is the expanded path rather than the original tags.
            set
            {
                ExperimentPathElement.Path = value;
            }
        }

        [ConfigurationProperty("experiment")]
        private ExperimentPathElement ExperimentPathElement
        {
            get
            {
                return (ExperimentPathElement)this["experiment"];
            }
        }

        /// <summary>
        /// Follows the same rules as ExperimentPath, backed by the "settings" element.
        /// </summary>
        [Override(true)]
        public string SettingsPath
        {
            get
            {
                if (ConfigurationHelper.TryTranslatePath(SettingsPathElement.Path, out string path))
                    return path;
                return "";
            }
            set
            {
                SettingsPathElement.Path = value;
            }
        }

        [ConfigurationProperty("settings")]
        private SettingsElement SettingsPathElement
        {
            get
            {
                return (SettingsElement)this["settings"];
            }
        }

        /// <summary>
        /// Translated like the other paths; Update keeps the current value.
        /// </summary>
        [Override(false)]
        public string InitialExperiment
        {
            get
            {
                if (ConfigurationHelper.TryTranslatePath(InitialExperimentElement.Filepath, out string path))
                    return path;

                return "";
            }
            set
            {
                InitialExperimentElement.Filepath = value;
            }
        }

        [ConfigurationProperty("initialExperiment")]
        private InitialExperimentElement InitialExperimentElement
        {
            get
            {
                return (InitialExperimentElement)this["initialExperiment"];
            }
        }

        /// <summary>
        /// Every property from here through EnableLogger is marked Override(true), so Update copies
        /// it. Each boolean reads its element's Value as stored.
        /// </summary>
        [Override(true)]
        public bool OfflineModus
        {
            get
            {
                return OfflineModusElement.Value;
            }
            set
            {
                OfflineModusElement.Value = value;
            }
        }

        [ConfigurationProperty("offlineModus")]
        private OfflineModusElement OfflineModusElement
        {
            get
            {
                return (OfflineModusElement)this["offlineModus"];
            }
        }

        [Override(true)]
        public bool ViewerModus
        {
            get
            {
                return ViewerModusElement.Value;
            }
            set
            {
                ViewerModusElement.Value = value;
            }
        }

        [ConfigurationProperty("viewerModus")]
        private ViewerModusElement ViewerModusElement
        {
            get
            {
                return (ViewerModusElement)this["viewerModus"];
            }
        }

        [Override(true)]
        public bool ScopeModus
        {
            get
            {
                return ScopeModusElement.Value;
            }
            set
            {
                ScopeModusElement.Value = value;
            }
        }

        [ConfigurationProperty("scopeModus")]
        private ScopeModusElement ScopeModusElement
        {
            get
            {
                return (ScopeModusElement)this["scopeModus"];
            }
        }

        [Override(true)]
        public bool BugsVisible
        {
            get
            {
                return BugsVisibleElement.Value;
            }
            set
            {
                BugsVisibleElement.Value = value;
            }
        }

        [ConfigurationProperty("bugsVisible")]
        private BugsVisibleElement BugsVisibleElement
        {
            get
            {
                return (BugsVisibleElement)this["bugsVisible"];
            }
        }

        [Override(true)]
        public bool OnlineUpdate
        {
            get
            {
                return OnlineUpdateElement.Value;
            }
            set
            {
                OnlineUpdateElement.Value = value;
            }
        }

        [ConfigurationProperty("onlineUpdate")]
        private OnlineUpdateElement OnlineUpdateElement
        {
            get
            {
                return (OnlineUpdateElement)this["onlineUpdate"];
            }
        }

        /// <summary>
        /// No fallback or translation is applied; the Url is returned as stored.
        /// </summary>
        [Override(true)]
        public string UpdateServerUrl
        {
            get
            {
                return UpdateServerElement.Url;
            }
            set
            {
                UpdateServerElement.Url = value;
            }
        }

        [ConfigurationProperty("updateServer")]
        private UpdateServerElement UpdateServerElement
        {
            get
            {
                return (UpdateServerElement)this["updateServer"];
            }
        }

        /// <summary>
        /// A null or empty stored value reads as "Released". When the new XML leaves this unset,
        /// Update copies "Released" into the current section.
        /// </summary>
        [Override(true)]
        public string DevelopmentType
        {
            get
            {
                if (string.IsNullOrEmpty(DevelopmentTypeElement.Value))
                    return "Released";

                return DevelopmentTypeElement.Value;
            }
            set
            {
                DevelopmentTypeElement.Value = value;
            }
        }

        [ConfigurationProperty("developmentType")]
        private DevelopmentTypeElement DevelopmentTypeElement
        {
            get
            {
                return (DevelopmentTypeElement)this["developmentType"];
            }
        }

        [Override(true)]
        public bool IsBeta
        {
            get
            {
                return IsBetaElement.Value;
            }
            set
            {
                IsBetaElement.Value = value;
            }
        }

        [ConfigurationProperty("isBeta")]
        private IsBetaElement IsBetaElement
        {
            get
            {
                return (IsBetaElement)this["isBeta"];
            }
        }

        [Override(true)]
        public bool EnableLogger
        {
            get
            {
                return EnableLoggerElement.Value;
            }
            set
            {
                EnableLoggerElement.Value = value;
            }
        }

        [ConfigurationProperty("enableLogger")]
        private EnableLoggerElement EnableLoggerElement
        {
            get
            {
                return (EnableLoggerElement)this["enableLogger"];
            }
        }

        /// <summary>
        /// ApplicationConfiguration's static constructor reads these entries and carries them out
        /// at startup. Override(false) keeps the current list during Update. The child names "add",
        /// "clear" and "remove" edit the collection in XML.
        /// </summary>
        [Override(false)]
        [ConfigurationProperty("CopyPaths", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(CopyElementCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
        public CopyElementCollection CopyElements
        {
            get
            {
                return (CopyElementCollection)this["CopyPaths"];
            }
            set
            {
                this["CopyPaths"] = value;
            }
        }
    }

    /// <summary>
    /// Element with a required "filepath" attribute that also serves as its key. The splash-screen
    /// and initial-experiment elements below have the same shape.
    /// </summary>
    public class CompanyLogoElement : ConfigurationElement
    {
        [ConfigurationProperty("filepath", IsRequired =true, IsKey =true)]
        public string Filepath {
            get
            {
                return (string)this["filepath"];
            }
            set
            {
                this["filepath"] = value;
            }
        }

        public override string ToString()
        {
            return Filepath;
        }
    }

    public class SplashScreenElement : ConfigurationElement
    {
        [ConfigurationProperty("filepath", IsRequired = true, IsKey = true)]
        public string Filepath
        {
            get
            {
                return (string)this["filepath"];
            }
            set
            {
                this["filepath"] = value;
            }
        }

        public override string ToString()
        {
            return Filepath;
        }
    }

    public class InitialExperimentElement :ConfigurationElement
    {
        [ConfigurationProperty("filepath", IsRequired = true, IsKey = true)]
        public string Filepath
        {
            get
            {
                return (string)this["filepath"];
            }
            set
            {
                this["filepath"] = value;
            }
        }

        public override string ToString()
        {
            return Filepath;
        }
    }


    /// <summary>
    /// Creates PathElement entries and keys each one by its source and destination together.
    /// </summary>
    public class CopyElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new PathElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((PathElement)element).Key;
        }
    }

    public class PathElement : ConfigurationElement
    {
        /// <summary>
        /// Joins source and destination with a colon, e.g. "a" and "b" give "a:b", so two entries
        /// with both values equal share one key.
        /// </summary>
        public string Key
        {
            get
            {
                return $"{Source}:{Destination}";
            }
        }

        /// <summary>
        /// Source and destination are both required. ApplicationConfiguration passes both through
        /// TryTranslatePath before use, so they may contain tags or be relative to the entry
        /// assembly's folder.
        /// </summary>
        [ConfigurationProperty("source", IsRequired = true, IsKey = true)]
        public string Source
        {
            get
            {
                return (string)this["source"];
            }
            set
            {
                this["source"] = value;
            }
        }

        [ConfigurationProperty("destination", IsRequired = true, IsKey = true)]
        public string Destination
        {
            get
            {
                return (string)this["destination"];
            }
            set
            {
                this["destination"] = value;
            }
        }

        /// <summary>
        /// Optional. An existing file or an existing destination directory is replaced only when
        /// this is true.
        /// </summary>
        [ConfigurationProperty("overwrite", IsRequired = false, IsKey = true)]
        public bool Overwrite
        {
            get
            {
                return (bool)this["overwrite"];
            }
            set
            {
                this["overwrite"] = value;
            }
        }

        /// <summary>
        /// Optional. Only "full", in any letter case, on a copied directory triggers the
        /// full-control grant.
        /// </summary>
        [ConfigurationProperty("permissions", IsRequired = false, IsKey = true)]
        public string Permissions
        {
            get
            {
                return (string)this["permissions"];
            }
            set
            {
                this["permissions"] = value;
            }
        }

        public override string ToString()
        {
            return null;
        }
    }
}
