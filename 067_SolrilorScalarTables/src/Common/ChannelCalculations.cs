using System;
using System.Collections.Generic;
using Solrilor.Mathematic;
using Solrilor.Utils;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Works off the queued scalar functions of one table pass, one after the other on the calling
	/// (worker) thread. Each result carries the UserData of its function; a function that throws
	/// gives an error result with the exception's message. A cancelled worker ends the pass.
	/// </summary>
	public class ChannelCalculations
	{
		private readonly List<ScalarFunction> _functions;
		private readonly IWorker _worker;
		private readonly List<ScalarFunctionResult> _results = new List<ScalarFunctionResult>();

		public ChannelCalculations(List<ScalarFunction> functions, IWorker worker)
		{
			_functions = functions;
			_worker = worker;
		}

		public List<ScalarFunctionResult> Results
		{
			get { return _results; }
		}

		public void DoChannelCalculations()
		{
			foreach (ScalarFunction function in _functions)
			{
				if (_worker != null && _worker.IsCancellationRequested)
				{
					break;
				}
				ScalarFunctionResult result;
				try
				{
					result = function.Calculate();
				}
				catch (Exception exception)
				{
					result = new ScalarFunctionResult(new ScalarFunctionError(exception.Message));
				}
				result.UserData = function.UserData;
				_results.Add(result);
			}
		}
	}
}
