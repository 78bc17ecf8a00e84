/*
 * Holds a formula's file path, a zip full name and a flag marking the main formula, as plain
 * settable properties without validation.
 */
namespace Solrilor.FormulaEditor
{
    public class FormulaDescription
    {
        /// <summary>
        /// Both paths start as null and the flag as false until they are set.
        /// </summary>
        private string _filePath, _zipFullname;
        private bool _isMainFormula;

        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }

        public string ZipFullname
        {
            get
            {
                return _zipFullname;
            }
            set
            {
                _zipFullname = value;
            }
        }

        public bool IsMainFormula
        {
            get
            {
                return _isMainFormula;
            }
            set
            {
                _isMainFormula = value;
            }
        }
    }

}
