/*
 * Sets parameters on a TranAXRemoting instance, runs a system command, waits for recording to end,
 * then saves the result to a file.
 */
using Solrilor.TranAX.Remoting;

namespace Solrilor.Remoting.CSharpExample
{
	internal class Program
	{
		private static void Main(string[] args)
		{

			var remoting = new TranAXRemoting();

			remoting.SetParameter(0, 0, 0, 1, 0);
			remoting.SetParameter(0, 0, 0, 4, 1000000);
			remoting.SetParameter(0, 0, 0, 8, 1024);
			remoting.SetParameter(0, 0, 0, 9, -20);
			remoting.SetParameter(0, 0, 0, 43, 1);
			remoting.SetParameter(0, 0, 0, 44, 1);
			remoting.ExecuteSystemCommand(0);
			// Waiting here keeps the save from running before recording finishes.
			remoting.WaitForEndOfRecording();
			
			remoting.SaveTpc5File("data.tpc5", "0A1-4");
		}
	}
}
