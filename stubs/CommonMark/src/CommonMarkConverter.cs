// Stand-in for CommonMark.NET's CommonMarkConverter and CommonMarkSettings (the package is not
// served): the Markdown is parsed and rendered by Markdig, and link and image targets pass
// through CommonMarkSettings.Default.UriResolver as in CommonMark.NET.
using System;
using System.IO;
using System.Linq;
using Markdig;
using Markdig.Renderers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

namespace CommonMark
{
    /// <summary>Settings of the conversion; the callers use the shared default only.</summary>
    public class CommonMarkSettings
    {
        /// <summary>The settings every conversion uses.</summary>
        public static CommonMarkSettings Default { get; } = new CommonMarkSettings();

        /// <summary>Maps the target of each link and image, or null to keep it.</summary>
        public Func<string, string> UriResolver { get; set; }
    }

    /// <summary>Markdown to HTML.</summary>
    public static class CommonMarkConverter
    {
        private static readonly MarkdownPipeline _pipeline = new MarkdownPipelineBuilder().Build();

        /// <summary>Converts CommonMark text to an HTML fragment.</summary>
        public static string Convert(string source)
        {
            if (source == null)
                return null;
            var document = Markdown.Parse(source, _pipeline);
            var resolver = CommonMarkSettings.Default.UriResolver;
            if (resolver != null)
            {
                foreach (var link in document.Descendants<LinkInline>().Where(l => l.Url != null))
                    link.Url = resolver(link.Url);
            }
            using (var writer = new StringWriter())
            {
                var renderer = new HtmlRenderer(writer);
                _pipeline.Setup(renderer);
                renderer.Render(document);
                writer.Flush();
                return writer.ToString();
            }
        }
    }
}
