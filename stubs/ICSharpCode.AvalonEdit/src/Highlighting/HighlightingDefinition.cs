// Stand-in for AvalonEdit's highlighting model (IHighlightingDefinition, HighlightingColor,
// HighlightingRuleSet, HighlightingRule, HighlightingSpan, HighlightingManager; AvalonEdit is not
// served). It uses no WPF types, so code-to-HTML highlighting works under Mono.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    /// <summary>A named colour with font weight and style.</summary>
    public class HighlightingColor
    {
        public string Name { get; set; }

        public Color? Foreground { get; set; }

        public Color? Background { get; set; }

        public bool? Bold { get; set; }

        public bool? Italic { get; set; }
    }

    /// <summary>A regular expression whose matches get a colour.</summary>
    public class HighlightingRule
    {
        public Regex Regex { get; set; }

        public HighlightingColor Color { get; set; }
    }

    /// <summary>Text from a start to an end expression, with its own colour and rules.</summary>
    public class HighlightingSpan
    {
        public Regex StartExpression { get; set; }

        /// <summary>Null: the span ends at the end of the line.</summary>
        public Regex EndExpression { get; set; }

        public HighlightingColor SpanColor { get; set; }

        public HighlightingRuleSet RuleSet { get; set; }

        public bool Multiline { get; set; }
    }

    /// <summary>The spans and rules that apply in one context.</summary>
    public class HighlightingRuleSet
    {
        public string Name { get; set; }

        public IList<HighlightingSpan> Spans { get; } = new List<HighlightingSpan>();

        public IList<HighlightingRule> Rules { get; } = new List<HighlightingRule>();
    }

    /// <summary>A syntax highlighting definition.</summary>
    public interface IHighlightingDefinition
    {
        string Name { get; }

        HighlightingRuleSet MainRuleSet { get; }

        IEnumerable<HighlightingColor> NamedHighlightingColors { get; }

        HighlightingColor GetNamedColor(string name);

        HighlightingRuleSet GetNamedRuleSet(string name);
    }

    /// <summary>Finds definitions by name, for references between definitions.</summary>
    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    internal class HighlightingDefinition : IHighlightingDefinition
    {
        internal readonly Dictionary<string, HighlightingColor> Colors = new Dictionary<string, HighlightingColor>();
        internal readonly Dictionary<string, HighlightingRuleSet> RuleSets = new Dictionary<string, HighlightingRuleSet>();

        public string Name { get; set; }

        public HighlightingRuleSet MainRuleSet { get; set; }

        public IEnumerable<HighlightingColor> NamedHighlightingColors => Colors.Values;

        public HighlightingColor GetNamedColor(string name)
        {
            Colors.TryGetValue(name, out var color);
            return color;
        }

        public HighlightingRuleSet GetNamedRuleSet(string name)
        {
            if (string.IsNullOrEmpty(name))
                return MainRuleSet;
            RuleSets.TryGetValue(name, out var ruleSet);
            return ruleSet;
        }
    }

    /// <summary>The registered highlighting definitions.</summary>
    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly Dictionary<string, IHighlightingDefinition> _byName = new Dictionary<string, IHighlightingDefinition>();
        private readonly Dictionary<string, IHighlightingDefinition> _byExtension = new Dictionary<string, IHighlightingDefinition>(StringComparer.OrdinalIgnoreCase);

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public IHighlightingDefinition GetDefinition(string name)
        {
            _byName.TryGetValue(name, out var definition);
            return definition;
        }

        public IHighlightingDefinition GetDefinitionByExtension(string extension)
        {
            _byExtension.TryGetValue(extension, out var definition);
            return definition;
        }

        public void RegisterHighlighting(string name, string[] extensions, IHighlightingDefinition highlighting)
        {
            _byName[name] = highlighting;
            foreach (var extension in extensions ?? new string[0])
                _byExtension[extension] = highlighting;
        }
    }
}
