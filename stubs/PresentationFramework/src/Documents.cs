// Stand-in for WPF's flow-document inlines (PresentationFramework; WPF does not exist under Mono):
// runs of text that keep their text.
namespace System.Windows.Documents
{
    public abstract class Inline : FrameworkContentElement
    {
    }

    public class Run : Inline
    {
        public Run(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}

namespace System.Windows.Documents
{
    public class Span : Inline
    {
        public Span(Inline childInline)
        {
            Inlines.Add(childInline);
        }

        public InlineCollection Inlines { get; } = new InlineCollection();

        public override string ToString()
        {
            return string.Concat(Inlines);
        }
    }

    public class Bold : Span
    {
        public Bold(Inline childInline)
            : base(childInline)
        {
        }
    }

    public class Italic : Span
    {
        public Italic(Inline childInline)
            : base(childInline)
        {
        }
    }

    /// <summary>The inlines of a text; plain strings become runs.</summary>
    public class InlineCollection : System.Collections.ObjectModel.Collection<Inline>
    {
        public void Add(string text)
        {
            Add(new Run(text));
        }

        public override string ToString()
        {
            return string.Concat(this);
        }
    }
}

namespace System.Windows
{
    public class FrameworkContentElement : DependencyObject
    {
    }
}
