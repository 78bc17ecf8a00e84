using System.Reflection;

namespace Solrilor.DataSources
{
    public class CalculationHelper
    {
        /// <summary>
        /// Matches WaveformDataSource.IsFFTSource(CalculationType), so both must list the same FFT
        /// kinds.
        /// </summary>
        public static bool IsFFT( CalculationType type )
        {
            switch (type)
            {
                case CalculationType.FFT:
                    return true;

                case CalculationType.AveragingFFT:
                    return true;

                case CalculationType.AvrgFFTListener:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The name a file stores for the type: the first name the enum declares for the value
        /// (ToString may give any of the other names other parts use for it).
        /// </summary>
        public static string GetName(CalculationType type)
        {
            foreach (FieldInfo field in typeof(CalculationType).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if ((CalculationType)field.GetValue(null) == type)
                {
                    return field.Name;
                }
            }
            return type.ToString();
        }
    }
}
