/*
 * Describes a table drawn on a waveform display, giving its owning display, its title, the cursors
 * related to a cursor, a text export of its cells and single-cell lookup.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Interfaces.Gdi;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Utils;

namespace Solrilor.Plots
{
    //Schnittstelle für eine beliebige Tabelle auf einem Wfmd
    public interface IGenericScalarTable : IControlDrawing
    {
        WaveformDisplay WfmDisplayInstance
        {
            get;
        }

        string Title
        { get; }

        int[] GetRelatedCursors(int cursor);

        string ExportCells();

        CellValue GetCellValue(int colNr, int rowNr);     
    }
}
