/*
 * Describes a setting change to pass on: BroadcastType picks the scope, and UpdateValues names the
 * changed setting and module.
 */
using Solrilor.SGA2.Xml;

namespace Solrilor.SGA2
{
    public enum BroadcastType
    {
        None,
        PerModule,
        AllModules
    }

    /// <summary>
    /// Each value except None selects one refresh method in
    /// SgaChannelUserControl.UpdateValues(BroadcastUpdateItem).
    /// </summary>
    public enum BroadcastUpdateItem
    {
        None,
        ExcitationVoltage,
        VoltageSense,
        BridgeMode,
        Gain
    }

    public interface IBroadcast
    {
        BroadcastType BroadcastType { get; set; }
        ISgaDevice Device { get; }
        XmlApplicationSettings Settings { get; }

        void UpdateValues(BroadcastUpdateItem updateItem, ISgaModule module);
    }
}
