using System;
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Klasse welche Dispose-fähige Objekte verwaltet.
    /// </summary>
    public class DisposableManager : IDisposable
    {
        // Liste mit Objekten die disposed werden müssen.
        private List<IDisposable> _disposables = new List<IDisposable>();

        /// <summary>
        /// Liste mit Objekten die disposed werden müssen.
        /// </summary>
        public List<IDisposable> Disposables
        {
            get { return _disposables; }
            private set { _disposables = value; }
        }

        /// <summary>
        /// Ruft die Dispose-Methoden von allen Objekten auf für welche Disposable 
        /// implementiert wurde und entfernt die Objekte aus der Disposabel-Liste.
        /// </summary>
        public void Dispose()
        {
            // Disposes in insertion order; if one Dispose throws, the remaining objects are
            // skipped and the list is not cleared.
            foreach (IDisposable id in Disposables)
            {
                id.Dispose();
            }
            // Clearing after the loop means a second call to Dispose does nothing instead of
            // disposing the same objects twice.
            Disposables.Clear();
        }

        /// <summary>
        /// Gibt alle Objekte zurück welche in der Disposable-Liste aufgeführt
        /// sind und mit dem übergebenen Typ uebereinstimmen.
        /// </summary>
        /// <typeparam name="T">Gesuchter Typ.</typeparam>
        /// <returns>Alle Objekte des gesuchten Typs.</returns>
        public List<T> GetAllDisposablesAs<T>()
        {
            List<T> temp = new List<T>();
            foreach (IDisposable id in Disposables)
            {
                // Keeps only entries of type T, in list order; an empty list is returned when none
                // match.
                if (id is T)
                {
                    temp.Add((T)id);
                }
            }
            return temp;
        }
    }
}
