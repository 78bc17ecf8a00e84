using System.Configuration;

namespace Solrilor.Utils
{
    /// <summary>
    /// A "url" attribute, e.g. &lt;website url="http://..."/&gt;.
    /// </summary>
    public class WebsiteElement : ConfigurationElement
    {
        [ConfigurationProperty("url")]
        public string Url
        {
            get { return (string)this["url"]; }
            set { this["url"] = value; }
        }

        public override string ToString()
        {
            return Url;
        }
    }

    public class BugReportWebsiteElement : WebsiteElement
    {
    }

    /// <summary>
    /// The update server's URL, e.g. &lt;updateServer url="http://127.0.0.1:8080/"/&gt;.
    /// </summary>
    public class UpdateServerElement : WebsiteElement
    {
    }

    /// <summary>
    /// A "path" attribute. ToString returns it, which is what ConfigurationHelper substitutes for
    /// the element's placeholder, e.g. &lt;experiment&gt;.
    /// </summary>
    public class ExperimentPathElement : ConfigurationElement
    {
        [ConfigurationProperty("path")]
        public string Path
        {
            get { return (string)this["path"]; }
            set { this["path"] = value; }
        }

        public override string ToString()
        {
            return Path;
        }
    }

    public class SettingsElement : ExperimentPathElement
    {
    }

    /// <summary>
    /// A boolean "value" attribute, false when absent.
    /// </summary>
    public class BoolValueElement : ConfigurationElement
    {
        [ConfigurationProperty("value", DefaultValue = false)]
        public bool Value
        {
            get { return (bool)this["value"]; }
            set { this["value"] = value; }
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public class OfflineModusElement : BoolValueElement
    {
    }

    public class ViewerModusElement : BoolValueElement
    {
    }

    public class ScopeModusElement : BoolValueElement
    {
    }

    public class BugsVisibleElement : BoolValueElement
    {
    }

    public class OnlineUpdateElement : BoolValueElement
    {
    }

    public class IsBetaElement : BoolValueElement
    {
    }

    public class EnableLoggerElement : BoolValueElement
    {
    }

    /// <summary>
    /// A string "value" attribute, e.g. &lt;developmentType value="Released"/&gt;.
    /// </summary>
    public class DevelopmentTypeElement : ConfigurationElement
    {
        [ConfigurationProperty("value")]
        public string Value
        {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
