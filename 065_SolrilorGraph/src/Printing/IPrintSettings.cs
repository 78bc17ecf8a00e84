/*
 * Holds the printer name, orientation, paper source, page margins and paper size as settable
 * properties, using System.Drawing.Printing types.
 */
using System.Drawing.Printing;

namespace Solrilor.Graph.Printing {
    public interface IPrintSettings {
        string Printername { get; set; }
        bool IsLandscape { get; set; }
        PaperSource PrinterPaperSource { get; set; }
        Margins PageMargins { get; set; }
        PaperSize PaperSize { get; set; }
    }
}
