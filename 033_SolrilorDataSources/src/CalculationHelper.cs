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
    }
}
