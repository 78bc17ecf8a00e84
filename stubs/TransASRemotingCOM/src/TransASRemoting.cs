// Stands in for the interop assembly of the older TransAS COM remoting library (TransASRemotingCOM),
// which 007's VB example referenced: its client class is 066's TranAXRemoting, reached over the
// same remote service; the enums give the COM library's numbers as 029 passes them.
namespace TransASRemotingCOM
{
    /// <summary>
    /// Parameter ids of SetParameter/GetParameter (the time base's sample rate, block length and
    /// trigger delay are 4, 8 and 9 of TPC_SetParameter).
    /// </summary>
    public enum ParameterIndex
    {
        amplifierGain = 1,
        sampleRate = 4,
        recordLength = 8,
        preTriggerLength = 9,
        modeQuasiPeak = 43,
        modeBurstMeasurement = 44,
    }

    /// <summary>
    /// System commands, numbered as TPC_SystemCommand's StartMeasurement and StopMeasurement.
    /// </summary>
    public enum SystemCommands
    {
        acSenStart = 0,
        acSenEnd = 1,
    }

    /// <summary>
    /// The COM client: every call goes to the main program's remote service.
    /// </summary>
    public class TransASRemoting : Solrilor.TranAX.Remoting.TranAXRemoting
    {
        /// <summary>
        /// A refused connection reaches the caller as the SocketException .NET's tcp channel gives
        /// (Mono's channel reports it as a RemotingException).
        /// </summary>
        public new int LoadLayoutFile(string fileName)
        {
            try
            {
                return base.LoadLayoutFile(fileName);
            }
            catch (System.Runtime.Remoting.RemotingException e) when (e.Message == "Connection refused")
            {
                throw new System.Net.Sockets.SocketException((int)System.Net.Sockets.SocketError.ConnectionRefused);
            }
        }

        public void ExecuteSystemCommand(SystemCommands command)
        {
            ExecuteSystemCommand((int)command);
        }
    }
}
