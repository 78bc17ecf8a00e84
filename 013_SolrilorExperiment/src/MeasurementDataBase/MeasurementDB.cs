using System;
using System.Collections.Generic;

namespace Solrilor.Experiment.MeasurementDataBase
{
    /// <summary>
    /// The measurement types of the program by category and key; a type registers itself under
    /// its key (and an older key it replaces).
    /// </summary>
    public static class MeasurementDB
    {
        private static readonly Dictionary<string, Dictionary<string, Type>> _measurements = new Dictionary<string, Dictionary<string, Type>>();

        public static void RegisterMeasurement(string category, string key, Type type)
        {
            lock (_measurements)
            {
                Dictionary<string, Type> types;
                if (!_measurements.TryGetValue(category, out types))
                {
                    types = new Dictionary<string, Type>();
                    _measurements.Add(category, types);
                }
                types[key] = type;
            }
        }
    }
}
