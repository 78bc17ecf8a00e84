/*
 * Part of a class that is marshaled by reference across application domain boundaries, declaring
 * two string constants and private references to external display and scalar table elements.
 */
namespace Solrilor.FormulaEditor
{
    using System;
    using System.Windows.Forms;
    using Antlr4.StringTemplate;
    using Solrilor.Plots;
    using Solrilor.ScalarTables;
    using Solrilor.DataSources;

    public partial class TraceMath : MarshalByRefObject, IDisposable
    {
        #region Locals
        /// <summary>
        /// Each of these constants holds a string equal to its own name.
        /// </summary>
        public const string FILEEXIST = "FILEEXIST";
        public const string FILEINDEXEXISTS = "FILEINDEXEXISTS";

        private IExternDisplayElements _ExternDisplayElements;
        private IExternScalarTableElements _ExternScalarElements;
        #endregion
    }
}
