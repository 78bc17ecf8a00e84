/*
 * Adds ManualControlMeasurement2 to the measurement database under its Category when the type is
 * first used, registering it both by Key and by OldKey.
 */
using Solrilor.Experiment;
using System.Reflection;
using Solrilor.Experiment.MeasurementDataBase;

namespace Solrilor.MeasurementFlowControl
{
	internal class ManualControlMeasurement2 : ManualControlMeasurement2Measurement
	{
		static ManualControlMeasurement2()
		{
			Solrilor.Experiment.MeasurementDataBase.MeasurementDB.RegisterMeasurement(ManualControlMeasurement2.Category, ManualControlMeasurement2.Key, typeof(ManualControlMeasurement2));
			Solrilor.Experiment.MeasurementDataBase.MeasurementDB.RegisterMeasurement(ManualControlMeasurement2.Category, ManualControlMeasurement2.OldKey, typeof(ManualControlMeasurement2)); // Old Key will be exchanged by new key on recalculation.
		}

		/// <summary>
		/// Hides the inherited Key; the value is created from the MethodBase of this getter, which
		/// GetCurrentMethod returns, and OldKey below returns the same property.
		/// </summary>
		public static new string Key 
		{
			get
			{
				System.Reflection.MethodBase method = System.Reflection.MethodBase.GetCurrentMethod();
				System.Reflection.ParameterInfo p;
				return Solrilor.Utils.DynamicSerializationNameProvider.CreateIdentifier(System.Reflection.MethodBase.GetCurrentMethod(), out p);
			}	
		}

		public static string OldKey { get { return ManualControlMeasurement2.Key; } }
	}
}
