using System;
using System.ComponentModel;
using Solrilor.Experiment;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Enthält alle relevanten Informationen über einen Fehler einer Formel.
    /// Wird benötigt um einzige Fehler in der ErrorTabelle anzuzeigen.
    /// </summary>
    public class ErrorItem
    {
        // Zeilennummer in der der Fehler auftrat
        private int _lineNr = -1;
        // Position in der Zeile ab welcher der Fehler auftrat
        private int _start = -1;

        // Länge des Textes des Fehlers
        private int _length = -1;

        // Der Fehlertext
        private string _message;
        // Gibt den absoluter Dateipfad an, in dem der Fehler auftrat.
        private string _absoluteFilepath;
        /// <summary>
        /// Optional text describing the error source; ShortFilepath puts it in front of the path or
        /// uses it on its own when there is no path.
        /// </summary>
        private string _additionalSourceDescription;

        /// <summary>
        /// Erzeugt ein neues ErrorItem.
        /// </summary>
        /// <param name="dateTime">Zeitstempel.</param>
        /// <param name="lineNr">Zeilennummer in der der Fehler auftrat.</param>
        /// <param name="start">Position in der Zeile ab welcher der Fehler auftrat.</param>
        /// <param name="length">Die Länge des Textes des Fehlers.</param>
        /// <param name="message">Der Fehlertext.</param>
        /// <param name="filepath">absoluter Dateipfad, in dem der Fehler auftrat.</param>
        /// <param name="additionalSourceDescription">Besondere Formatierung: indent1, indent2, bold</param>
        /// <param name="isInterpreterError">Gibt an ob es sich um einen Interpreterfehler handelt.</param>
        public ErrorItem(DateTime dateTime, int lineNr, int start, int length, string message, String filepath, string additionalSourceDescription, Boolean isInterpreterError)
        {
            _lineNr = lineNr;
            _start = start;
            _length = length;
            _message = message;
            _absoluteFilepath = filepath;
            _additionalSourceDescription = additionalSourceDescription;
            // Line, position and length are stored as given; -1 in the field initialisers is
            // overwritten by every constructor call.
            DateTime = dateTime;
            IsInterpreterError = isInterpreterError;
        }

        /// <summary>
        /// Gibt ein DateTime-Objekt zurück mit dem der Zeitstempel der Ausnahme-Ausgabe festgehalten wird.
        /// </summary>
        public DateTime DateTime { get; private set; }

        /// <summary>
        /// Gibt die Zeilennummer zurück in der der Fehler auftrat.
        /// </summary>
        public int LineNr { get { return _lineNr; } }

        /// <summary>
        /// Gibt die Position in der Zeile zurück ab welcher der Fehler auftrat.
        /// </summary>
        [Browsable(false)]
        public int Start { get { return _start; } }

        /// <summary>
        /// Gibt die Länge vom ungültigen Text zurück.
        /// </summary>
        [Browsable(false)]
        public int Length { get { return _length; } }

        /// <summary>
        /// Gibt den Fehlertext zurück.
        /// </summary>
        public string Message { get { return _message; } }

        /// <summary>
        /// Gibt den kurzen Dateipfad zurück welcher um das Kürzel des Experimentpfades reduziert wird.
        /// </summary>
        public String ShortFilepath
        {
            get
            {
                // Without a file path, the source description is shown instead, or an empty string
                // if that is missing too.
                if (String.IsNullOrEmpty(AbsoluteFilepath))
                {
                    if (!String.IsNullOrEmpty(AdditionalSourceDescription))
                    {
                        return AdditionalSourceDescription;
                    }
                    return "";
                }

                string expPath = ExperimentHandle.ExperimentPath;
                // Zieht dem Absoluten Filepath den Experiment-Teil ab
                string filepath = this.AbsoluteFilepath.Replace(expPath + '\\', "");
                // An empty description still adds the separator, because only null is checked
                // here.
                if (AdditionalSourceDescription != null)
                {
                    filepath = AdditionalSourceDescription + " -> " + filepath;
                }
                return filepath;
            }
        }

        /// <summary>
        /// Gibt den absoluter Dateipfad zurück, in dem der Fehler auftrat.
        /// </summary>
        [Browsable(false)]
        public string AbsoluteFilepath { get { return _absoluteFilepath; } }

        /// <summary>
        /// Gibt an wie die Beschreibung der Datei-Quelle (ExpansionField, Library, ButtonClick, Formula, Node) formatiert werden soll (indent1, indent2, bold)
        /// </summary>
        [Browsable(false)]
        public string AdditionalSourceDescription { get { return _additionalSourceDescription; } }

        /// <summary>
        /// Gibt an ob es sich um einen Interpreterfehler handelt.
        /// </summary>
        [Browsable(false)]
        public bool IsInterpreterError { get; private set; }
    }
}
