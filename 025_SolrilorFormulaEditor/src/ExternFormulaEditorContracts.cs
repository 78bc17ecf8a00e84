/*
 * Declares two contracts for the formula editor. The first is an input control that holds a value
 * tied to a variable name and reports whether that value is valid. The second looks up and shows
 * help content for formula functions.
 */
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.Utils.Collections;
using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    public interface IFormulaControl
    {
        object Value { get; set; }
        string Variable { get; set; }
        bool IsValueValid { get; }

        void SelectControl();
    }

    public interface IContentHelper
    {
        string HelpDirectory { get; }

        string GetHtmlContent(string funcName);
        void SetKeyValue(Solrilor.Help.Formula.FunctionDescription function);
        bool SetHelpContent(string funcName);
        string GetCultureExtension();
    }
}
