/*
 * Carries one settable HasRawData flag and a parameterless constructor.
 */
namespace Solrilor.Devices
{
    public class AmplitudeMetaData
    {
        public AmplitudeMetaData()
        { 
        }
        public bool HasRawData { get; set; }
    }
}
