/*
 * A mutable holder for an IExternalMeasurement, which MeasurementSettings checks on every property
 * read.
 */
namespace Solrilor.Devices
{
    public class ExternalMeasurementContainer
    {
        public ExternalMeasurementContainer()
        {
        }

        public IExternalMeasurement ExternalMeasurement
        {
            get; set;
        }
    }
}
