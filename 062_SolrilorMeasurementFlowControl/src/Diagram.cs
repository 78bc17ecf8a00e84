/*
 * Registers Diagram with the measurement database under its Category twice, with Key and with
 * OldKey, when the static constructor first runs. Key hides the inherited member and builds its
 * value from reflection on its own getter, and OldKey returns whatever Key returns.
 */
using Solrilor.Experiment;
using System.Reflection;
using Solrilor.Experiment.MeasurementDataBase;

namespace Solrilor.MeasurementFlowControl
{
    internal class Diagram : DiagramMeasurement
    {
        static Diagram()
        {
            Solrilor.Experiment.MeasurementDataBase.MeasurementDB.RegisterMeasurement(Diagram.Category, Diagram.Key, typeof(Diagram));
            Solrilor.Experiment.MeasurementDataBase.MeasurementDB.RegisterMeasurement(Diagram.Category, Diagram.OldKey, typeof(Diagram)); // Old Key will be exchanged by new key on recalculation.
        }

        public static new string Key 
        {
            get
            {
                System.Reflection.MethodBase method = System.Reflection.MethodBase.GetCurrentMethod();
                System.Reflection.ParameterInfo p;
                // GetCurrentMethod here returns the Key getter itself; the out value p is not
                // read.
                return Solrilor.Utils.DynamicSerializationNameProvider.CreateIdentifier(System.Reflection.MethodBase.GetCurrentMethod(), out p);
            }   
        }

        public static string OldKey { get { return Diagram.Key; } }

 
    }
}
