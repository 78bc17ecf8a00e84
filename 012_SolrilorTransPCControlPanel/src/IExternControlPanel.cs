/*
 * Lets a panel hosted elsewhere switch the temperature dialog on or off.
 */
namespace Solrilor.TransPC.ControlPanel
{
    public interface IExternControlPanel
    {
        bool ShowTemperatureDialog { get; set; }
    }
}
