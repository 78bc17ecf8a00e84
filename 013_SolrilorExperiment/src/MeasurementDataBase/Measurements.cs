namespace Solrilor.Experiment.MeasurementDataBase
{
    /// <summary>
    /// Base of the PointMeasurement2 measurement of the measurement flow control, whose type registers in
    /// MeasurementDB under this category.
    /// </summary>
    public abstract class PointMeasurement2Measurement
    {
        public static string Category { get { return "PointMeasurement2"; } }
    }

    /// <summary>
    /// Base of the LineScanMeasurement2 measurement of the measurement flow control, whose type registers in
    /// MeasurementDB under this category.
    /// </summary>
    public abstract class LineScanMeasurement2Measurement
    {
        public static string Category { get { return "LineScanMeasurement2"; } }
    }

    /// <summary>
    /// Base of the ManualControlMeasurement2 measurement of the measurement flow control, whose type registers in
    /// MeasurementDB under this category.
    /// </summary>
    public abstract class ManualControlMeasurement2Measurement
    {
        public static string Category { get { return "ManualControlMeasurement2"; } }
    }

    /// <summary>
    /// Base of the Diagram measurement of the measurement flow control, whose type registers in
    /// MeasurementDB under this category.
    /// </summary>
    public abstract class DiagramMeasurement
    {
        public static string Category { get { return "Diagram"; } }
    }
}
