/*
 * A settings holder that hands out an untyped UI control and round-trips its state as XML text.
 */
using System;

namespace Solrilor.VirtualSystem.Interfaces 
{
    public interface IVirtualSettings
    {
        object GetSettingsControl();
        String GetXml();
        Boolean SetXml(String xml);
    }
}
