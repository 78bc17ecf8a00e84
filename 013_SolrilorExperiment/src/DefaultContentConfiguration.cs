using System;
using System.IO;
using Solrilor.Utils.Compression;

namespace Solrilor.Experiment
{
    /// <summary>
    /// Asks the program (ExperimentSet.CreateDefaultContent) for the first content of a new entry
    /// of an experiment set, from a template file or empty.
    /// </summary>
    public class DefaultContentConfiguration
    {
        public DefaultContentConfiguration(ExperimentSet experimentSet, ZipContentFile<string> contentFile)
        {
            ExperimentSet = experimentSet;
            ContentFile = contentFile;
            // The kind of content follows from the entry name, e.g. "Test.lay" is a layout.
            if (contentFile != null)
            {
                TemplateType = GetContentType(contentFile.Fullname);
            }
        }

        public ExperimentSet ExperimentSet { get; private set; }

        /// <summary>
        /// The entry to fill; null when the set could not create it.
        /// </summary>
        public ZipContentFile<string> ContentFile { get; private set; }

        public string TemplateFilepath { get; set; }

        public ExperimentEventOptions TemplateType { get; set; }

        /// <summary>
        /// A template file is given and exists.
        /// </summary>
        public bool IsValidTemplate
        {
            get { return !String.IsNullOrEmpty(TemplateFilepath) && File.Exists(TemplateFilepath); }
        }

        private static ExperimentEventOptions GetContentType(string fullname)
        {
            if (fullname.EndsWith(ExperimentHandle.FileExtensionLay_Dot, StringComparison.OrdinalIgnoreCase))
                return ExperimentEventOptions.SaveLayout;
            if (fullname.EndsWith(ExperimentHandle.FileExtensionMfc_Dot, StringComparison.OrdinalIgnoreCase))
                return ExperimentEventOptions.SaveAutosequence;
            if (fullname.EndsWith(ExperimentHandle.FileExtensionFor_Dot, StringComparison.OrdinalIgnoreCase)
                || fullname.EndsWith(ExperimentHandle.FileExtensionFnc_Dot, StringComparison.OrdinalIgnoreCase))
                return ExperimentEventOptions.SaveFormulas;
            if (fullname.EndsWith(ExperimentHandle.FileExtensionTpsXml_Dot, StringComparison.OrdinalIgnoreCase))
                return ExperimentEventOptions.SaveHardwareSettings;
            if (fullname.EndsWith(ExperimentHandle.FileExtensionCtf_Dot, StringComparison.OrdinalIgnoreCase))
                return ExperimentEventOptions.SaveColorSettings;
            return 0;
        }
    }
}
