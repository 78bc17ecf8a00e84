namespace Solrilor.Plots
{
    /// <summary>
    /// What a waveform collector plug-in puts on a drag: the identifier tells which registered
    /// collector creates the waveforms from it.
    /// </summary>
    public class DragDropContainer
    {
        public string Identifier { get; set; }
    }
}
