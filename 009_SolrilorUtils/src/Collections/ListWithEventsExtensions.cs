using System;

namespace Solrilor.Utils.Collections
{
	public static class ListWithEventsExtensions
	{
		/// <param name="match">If match true; count++</param>
		/// <param name="from">Start index number</param>
		/// <param name="to">End index number</param>
		public static int Count<T>(this ListWithEvents<T> list, Predicate<T> match, int from, int to)
		{
			int count = 0;

			// to is exclusive: from 2, to 5 checks indexes 2, 3 and 4. Bounds are not checked
			// here.
			for (int i = from; i < to; i++)
			{
				var target = list[i];
				if (match.Invoke(target) == true)
				{
					count++;
				}
			}

			return count;
		}
	}
}
