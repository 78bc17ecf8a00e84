/*
 * Registers LineScanMeasurement2 in the measurement database under its Category, once with Key and
 * once with OldKey, as soon as its static constructor runs on first use of the type.
 */
using Solrilor.Experiment;
using System.Reflection;
using Solrilor.Experiment.MeasurementDataBase;

namespace Solrilor.MeasurementFlowControl
{
    internal class LineScanMeasurement2 : LineScanMeasurement2Measurement
    {
        static LineScanMeasurement2()
        {
            Solrilor.Experiment.MeasurementDataBase.MeasurementDB.RegisterMeasurement(LineScanMeasurement2.Category, LineScanMeasurement2.Key, typeof(LineScanMeasurement2));
            Solrilor.Experiment.MeasurementDataBase.MeasurementDB.RegisterMeasurement(LineScanMeasurement2.Category, LineScanMeasurement2.OldKey, typeof(LineScanMeasurement2)); // Old Key will be exchanged by new key on recalculation.
        }

		public static new string Key 
		{
			get
			{
				System.Reflection.MethodBase method = System.Reflection.MethodBase.GetCurrentMethod();
				System.Reflection.ParameterInfo p;
				// The identifier comes from the Key getter's own MethodBase, since
				// GetCurrentMethod returns the running accessor; OldKey reads this same property.
				return Solrilor.Utils.DynamicSerializationNameProvider.CreateIdentifier(System.Reflection.MethodBase.GetCurrentMethod(), out p);
			}	
		}

		public static string OldKey { get { return LineScanMeasurement2.Key; } }
	}
}
