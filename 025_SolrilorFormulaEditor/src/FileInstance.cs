using System;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Klasse welche eine Dateiinstanz einer Datei kapselt.
    /// </summary>
    public class FileInstance<T> where T :IDisposable
    {
        // Der absolute Dateipfad
        private string _filepath;
        // Die Instanz auf den Wert wo die Datei geöffnet wurde.
        private T _instance;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="filepath">Der Dateipfad.</param>
        /// <param name="instance">Die Instanz auf den Wert wo die Datei geöffnet wurde.</param>
        public FileInstance(string filepath, T instance)
        {
            _filepath = filepath;
            _instance = instance;
        }

        /// <summary>
        /// Der absolute Dateipfad.
        /// </summary>
        public string Filepath
        {
            get { return _filepath; }
        }

        /// <summary>
        /// Die Instanz auf den Wert wo die Datei geöffnet wurde.
        /// </summary>
        public T Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Schließt die Datei bzw. gibt die Ressource der Datei wieder frei.
        /// </summary>
        public void Close()
        {
            // Close disposes the wrapped instance; Filepath and Instance can still be read
            // afterwards.
            _instance.Dispose();
        }
    }
}
