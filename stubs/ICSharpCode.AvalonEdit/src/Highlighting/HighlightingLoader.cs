// Stand-in for AvalonEdit's Xshd.HighlightingLoader (AvalonEdit is not served): reads a syntax
// definition in the .xshd (2008) format: named colours, rule sets, spans (begin/end, nested rule
// sets), keyword lists and regular-expression rules.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            var root = XDocument.Load(reader).Root;
            if (root == null || root.Name.LocalName != "SyntaxDefinition")
                throw new XmlException("The file is no syntax definition (.xshd).");
            var definition = new HighlightingDefinition { Name = (string)root.Attribute("name") };
            foreach (var color in root.Elements().Where(e => e.Name.LocalName == "Color"))
            {
                var c = ReadColor(color);
                c.Name = (string)color.Attribute("name");
                definition.Colors[c.Name] = c;
            }
            // Named rule sets first, so that spans can refer to them in any order.
            var ruleSets = root.Elements().Where(e => e.Name.LocalName == "RuleSet").ToList();
            foreach (var element in ruleSets)
            {
                var ruleSet = new HighlightingRuleSet { Name = (string)element.Attribute("name") };
                if (ruleSet.Name == null)
                    definition.MainRuleSet = ruleSet;
                else
                    definition.RuleSets[ruleSet.Name] = ruleSet;
            }
            foreach (var element in ruleSets)
                FillRuleSet(definition, definition.GetNamedRuleSet((string)element.Attribute("name")), element);
            if (definition.MainRuleSet == null)
                throw new XmlException("The syntax definition has no main RuleSet.");
            return definition;
        }

        private static void FillRuleSet(HighlightingDefinition definition, HighlightingRuleSet ruleSet, XElement element)
        {
            var options = (bool?)element.Attribute("ignoreCase") == true ? RegexOptions.IgnoreCase : RegexOptions.None;
            options |= RegexOptions.CultureInvariant;
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "Keywords":
                        var words = child.Elements().Where(w => w.Name.LocalName == "Word").Select(w => Regex.Escape(w.Value.Trim()));
                        ruleSet.Rules.Add(new HighlightingRule
                        {
                            Regex = new Regex(@"\b(?>" + string.Join("|", words) + @")\b", options),
                            Color = GetColor(definition, child),
                        });
                        break;
                    case "Rule":
                        ruleSet.Rules.Add(new HighlightingRule { Regex = new Regex(child.Value.Trim(), options | RegexOptions.IgnorePatternWhitespace), Color = GetColor(definition, child) });
                        break;
                    case "Span":
                        var span = new HighlightingSpan
                        {
                            SpanColor = GetColor(definition, child),
                            Multiline = (bool?)child.Attribute("multiline") == true,
                        };
                        string begin = (string)child.Attribute("begin") ?? child.Elements().FirstOrDefault(e => e.Name.LocalName == "Begin")?.Value;
                        string end = (string)child.Attribute("end") ?? child.Elements().FirstOrDefault(e => e.Name.LocalName == "End")?.Value;
                        span.StartExpression = new Regex(begin, options);
                        span.EndExpression = string.IsNullOrEmpty(end) ? null : new Regex(end, options);
                        var nested = child.Elements().FirstOrDefault(e => e.Name.LocalName == "RuleSet");
                        if (nested != null)
                        {
                            span.RuleSet = new HighlightingRuleSet();
                            FillRuleSet(definition, span.RuleSet, nested);
                        }
                        else if (child.Attribute("ruleSet") != null)
                        {
                            span.RuleSet = definition.GetNamedRuleSet((string)child.Attribute("ruleSet"));
                        }
                        ruleSet.Spans.Add(span);
                        break;
                }
            }
        }

        private static HighlightingColor GetColor(HighlightingDefinition definition, XElement element)
        {
            var name = (string)element.Attribute("color");
            if (name != null)
                return definition.GetNamedColor(name) ?? throw new XmlException("Colour '" + name + "' is not defined.");
            var color = ReadColor(element);
            return color.Foreground == null && color.Bold == null && color.Italic == null && color.Background == null ? null : color;
        }

        private static HighlightingColor ReadColor(XElement element)
        {
            return new HighlightingColor
            {
                Foreground = ParseColor((string)element.Attribute("foreground")),
                Background = ParseColor((string)element.Attribute("background")),
                Bold = element.Attribute("fontWeight") == null ? null : ((string)element.Attribute("fontWeight")).Equals("bold", StringComparison.OrdinalIgnoreCase),
                Italic = element.Attribute("fontStyle") == null ? null : ((string)element.Attribute("fontStyle")).Equals("italic", StringComparison.OrdinalIgnoreCase),
            };
        }

        private static Color? ParseColor(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            if (text.StartsWith("#"))
            {
                var hex = text.Substring(1);
                uint value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return hex.Length == 8 ? Color.FromArgb((int)value) : Color.FromArgb(255, Color.FromArgb((int)value));
            }
            return Color.FromName(text);
        }
    }
}
