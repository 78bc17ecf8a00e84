using System;
using System.Windows.Forms;

namespace Solrilor.AddIn
{
    /// <summary>
    /// Implementers must also supply Dispose, since the interface extends IDisposable.
    /// </summary>
    public interface IAddIn : IDisposable
    {
        /// <summary>
        /// Nachem das <see cref="IAddIn"/> erstellt wird, wird die <see cref="LoadAddIn"/> Methode aufgerufen. 
        /// </summary>
        void LoadAddIn();

        /// <summary>
        /// Das <see cref="IAddIn"/> wird entfernt und es kann nicht mehr benutzt werden. 
        /// </summary>
        void RemoveAddIn();

        /// <summary>
        /// Wird aufgerufen, um ein Steuerelement zu erstellen.
        /// </summary>
        /// <param name="uid">Eindeutige ID. </param>
        /// <param name="title">Titel für das Steuerelement</param>
        /// <returns>Erstelles Steuerlement</returns>
        Control CreateControl(string uid, out string title);
        /// <summary>
        /// Overload that also takes a saved layout string, so a control can be rebuilt in its
        /// stored state; the title comes back as an out parameter in both overloads.
        /// </summary>
        Control CreateControl(string uid, out string title, string xmlLayout);
    }
}
