/*
 * Represents a callable in one of two forms, chosen by constructor. The first form is defined in
 * the formula and holds parameter names and a statement block. The second is a registered function
 * described by display metadata, with a null block and IsDLL set. IsDLL then steers Name and NArgs
 * between the two sets of fields, and every block position is passed as -1. Filepath,
 * FuncListEntry and FuncClickText stay settable afterwards; the other metadata is fixed once the
 * constructor assigns it.
 */
using System.Collections.Generic;
using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    public class TIpCallMethodNode : TIpBlockTreeNode
    {
        private List<string> _parameters;
        private string _filepath = null;

        // Used by TFuncs
        private bool _isTFunc;
        private string _funcSyntaxName       = "";
        private string _funcListEntry        = "";
        private string _funcClickText        = "";
        private string _funcParameters       = "";
        private TDataType _funcReturnType;
        private List<string> _funcRegTags;
        private string _funcComment          = "";
        private string _funcInsightWindowEntry = "";
        private string _funcGroupType         = "";

        /// <summary>
        /// The parameter list is kept by reference, not copied. IsDLL stays false, so the Func
        /// fields keep their default values and Name and NArgs read the token and this list.
        /// </summary>
        public TIpCallMethodNode(string SourcePath, TToken token, List<string> parameters, List<TIpTreeNode> block) : base(SourcePath, token, -1, -1, -1, -1, block)
        {
            _parameters = parameters;
        }

        public TIpCallMethodNode(string sourcePath, TToken token, string syntaxName, string listEntry, string clickText,
            string parameters, TDataType returnType, List<string> regTabs, string comment, string insightWindowEntry, string groupType)
                : base(sourcePath, token, -1, -1, -1, -1, null)
        {
            this.FuncSyntaxName = syntaxName;
            this.FuncListEntry = listEntry;
            this.FuncClickText = clickText;
            this.FuncParameters = parameters;
            this.FuncReturnType = returnType;
            this.FuncRegTags = regTabs;
            this.FuncComment = comment;
            this.FuncInsightWindowEntry = insightWindowEntry;
            this.FuncGroupType = groupType;

            // Set last. With IsDLL true, Name and NArgs read the Func fields instead of the token
            // and the parameter list.
            this.IsDLL = true;
        }

        /// <summary>
        /// The setter is public. Turning it on for a node from the first constructor makes NArgs
        /// read an empty FuncParameters and return 0. Turning it off for a node from the second
        /// constructor makes NArgs need the parameter list, which that constructor leaves null.
        /// </summary>
        public bool IsDLL
        {
            get { return _isTFunc; }
            set { _isTFunc = value; }
        }

        public string FuncSyntaxName
        {
            get { return _funcSyntaxName; }
            private set { _funcSyntaxName = value; }
        }

        public string FuncListEntry
        {
            get { return _funcListEntry; }
            set { _funcListEntry = value; }
        }

        public string FuncClickText
        {
            get { return _funcClickText; }
            set { _funcClickText = value; }
        }

        public string FuncParameters
        {
            get { return _funcParameters; }
            private set { _funcParameters = value; }
        }

        public TDataType FuncReturnType
        {
            get { return _funcReturnType; }
            private set { _funcReturnType = value; }
        }

        public List<string> FuncRegTags
        {
            get { return _funcRegTags; }
            private set { _funcRegTags = value; }
        }

        public string FuncComment
        {
            get { return _funcComment; }
            private set { _funcComment = value; }
        }

        public string FuncInsightWindowEntry
        {
            get { return _funcInsightWindowEntry; }
            private set { _funcInsightWindowEntry = value; }
        }

        public string FuncGroupType
        {
            get { return _funcGroupType; }
            private set { _funcGroupType = value; }
        }

        public override string Name
        {
            get
            {
                // Example: a registered function whose syntax name differs from its token text
                // still reports the syntax name here.
                if (IsDLL)
                    return FuncSyntaxName;

                return Token.Text;
            }
        }

        public override int NArgs
        {
            get 
            {
                // A registered function's parameter string holds one type letter per parameter.
                if (IsDLL)
                    return FuncParameters.Length;

                // Method form: for example, parameter names {"a", "b"} give 2.
                return _parameters.Count;
            }
        }

        public List<string> Parameters
        {
            // Null for a node built by the registered-function constructor, which never sets this
            // list.
            get
            {
                return _parameters;
            }
        }

        public string Filepath
        {
            get { return _filepath; }
            set { _filepath = value; }
        }
    }
}
