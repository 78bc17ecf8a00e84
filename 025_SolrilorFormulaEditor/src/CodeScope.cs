using System.Text;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Erweiterte Version des .NET StringBuilder-Klasse um Informationen
    /// über Codebereiche zu verfügen (wird benötigt für Codegenerierung).
    /// </summary>
    public class CodeScope
    {
        // Der StingBuilder der den Code enthält
        private StringBuilder _sb = new StringBuilder();

        /// <summary>
        /// Konstruktor.
        /// </summary>
        ///
        /// <param name="node">Node in dem das CodeScope Objekt erstellt wurde.</param>
        /// <param name="globalScope">Gibt an ob das CodeScope Objekt dem globalen
        ///                           Scope angehört.</param>
        public CodeScope(TIpTreeNode node, bool globalScope)
        {
            this.Node = node;
            this.IsGlobal = globalScope;
        }

        /// <summary>
        /// Same as the two-argument constructor, and additionally marks the scope as a statement;
        /// the other constructors leave IsStatement false.
        /// </summary>
        public CodeScope(TIpTreeNode node, bool globalScope, bool isStatement) : this(node, globalScope)
        {
            IsStatement = isStatement;
        }

        /// <summary>
        /// Node in dem das CodeScope Objekt erstellt wurde.
        /// </summary>
        public TIpTreeNode Node { get; private set; }

        /// <summary>
        /// Gibt an ob es sich um den globalen Codebereich handelt,
        /// in dem sich das Ergebnis der Berechnung der Formel befindet.
        /// </summary>
        public bool IsGlobal { get; private set; }

        /// <summary>
        /// Gibt an ob es sich um den äußersten Codebereich handelt,
        /// wie es zum Beispiel ein if-es Bereich ist.
        /// </summary>
        public bool IsOutermostBlockCode { get { return !IsGlobal && EnclosingScope != null && EnclosingScope.IsGlobal; } }

        /// <summary>
        /// Gibt an ob es sich um ein Statement handelt.
        /// </summary>
        public bool IsStatement { get; private set; }

        /// <summary>
        /// Codebereich in dem sich dieser Codebereich befindet.
        /// </summary>
        public CodeScope EnclosingScope { get; set; }

        /// <summary>
        /// Gibt an ob es einen enthaltenden Codebereich gibt.
        /// D.h. ob es sich um einen geschachtelten Codebereich handelt.
        /// </summary>
        public bool HasEnclosingCodeScope { get { return EnclosingScope != null; } }

        /// <summary>
        /// Gibt das Object zurück welches sich im äußersten Codebereich befindet.
        /// </summary>
        public CodeScope OutermostBlockScope
        {
            get
            {
                // Both cursors start at this scope, so a scope without an enclosing scope returns
                // itself.
                CodeScope current = this, scope = this;
                while (current.EnclosingScope != null)
                {
                    // scope trails one step behind current, so when the loop ends it holds the
                    // child of the root, the block directly below the outermost scope.
                    scope = current;
                    current = current.EnclosingScope;
                }
                // Example: for a chain A -> B -> Root this returns B; for a lone Root the two
                // cursors are equal and Root itself is returned.
                return current.Equals(scope) ? current : scope;
            }
        }

        /// <summary>
        /// Gibt das äußerste Codescope Owner Object des globalen Codescope
        /// des aktuellen Codescope Objektes zurück.
        /// </summary>
        public CodeScope GlobalCodeScope
        {
            // Walks outward until it reaches a scope flagged IsGlobal; returns null if no scope in
            // the chain is global.
            get
            {
                CodeScope scope = this;
                while (scope != null && !scope.IsGlobal)
                {
                    scope = scope.EnclosingScope;
                }
                return scope;
            }
        }

        /// <summary>
        /// Fügt Code in den Codebereich ein.
        /// </summary>
        /// <param name="text">Der einzufügende Code.</param>
        public void Append(string text)
        {
            _sb.Append(text);
        }

        /// <summary>
        /// Fügt Code in den Codebereich ein entsprechend dem angegeben Format.
        /// </summary>
        /// <param name="format">Format.</param>
        /// <param name="args">Weitere Parameter falls im Format Platzhalter für weitere Parameter sind.</param>
        public void AppendFormat(string format, params object[] args)
        {
            _sb.AppendFormat(format, args);
        }

        /// <summary>
        /// Fügt eine Zeile im Codebereich ein.
        /// </summary>
        public void AppendLine()
        {
            _sb.AppendLine();
        }

        /// <summary>
        /// Fügt Code in einer Zeile im Codebereich ein.
        /// </summary>
        public void AppendLine(string text)
        {
            _sb.AppendLine(text);
        }

        /// <summary>
        /// Gibt die String Representation der CodeScope Klasse zurück (also den Code).
        /// </summary>
        /// <returns>Der Code.</returns>
        public override string ToString()
        {
            return _sb.ToString();
        }
    }
}
