/*
 * Registers PointMeasurement2 with the measurement database under its Category from the static
 * constructor, once per key: Key, and OldKey, which reads Key.
 */
using Solrilor.Experiment;
using System.Reflection;
using Solrilor.Experiment.MeasurementDataBase;

namespace Solrilor.MeasurementFlowControl
{
    internal class PointMeasurement2 : PointMeasurement2Measurement
    {
        static PointMeasurement2()
        {
            Solrilor.Experiment.MeasurementDataBase.MeasurementDB.RegisterMeasurement(PointMeasurement2.Category, PointMeasurement2.Key, typeof(PointMeasurement2));
            Solrilor.Experiment.MeasurementDataBase.MeasurementDB.RegisterMeasurement(PointMeasurement2.Category, PointMeasurement2.OldKey, typeof(PointMeasurement2)); // Old Key will be exchanged by new key on recalculation.
        }

		public static new string Key 
		{
			get
			{
				System.Reflection.MethodBase method = System.Reflection.MethodBase.GetCurrentMethod();
				System.Reflection.ParameterInfo p;
				// GetCurrentMethod yields this getter, so the identifier is derived from the
				// accessor itself; the local method and the out value p are not read.
				return Solrilor.Utils.DynamicSerializationNameProvider.CreateIdentifier(System.Reflection.MethodBase.GetCurrentMethod(), out p);
			}	
		}

		public static string OldKey { get { return PointMeasurement2.Key; } }
	}
}
