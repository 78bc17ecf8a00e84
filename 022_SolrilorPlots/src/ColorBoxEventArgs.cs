/*
 * Event data for a TraceColorBoxes element: the element, an index, and the pressed and pointed
 * TpcWaveformBase curves, all fixed at construction.
 */
using System;

namespace Solrilor.Plots
{
	public class ColorBoxEventArgs : EventArgs
	{
		int _index;
		TraceColorBoxes _drawingElement;
		TpcWaveformBase _pointedCurve;
		TpcWaveformBase _pressedCurve;
		public ColorBoxEventArgs(TraceColorBoxes drawingElement, int index, TpcWaveformBase pressedCurve, TpcWaveformBase pointedCurve)
		{
			_drawingElement = drawingElement;
			_index = index;
			_pressedCurve = pressedCurve;
			_pointedCurve = pointedCurve;
		}

		public TraceColorBoxes DrawingElement { get { return _drawingElement; } }

		public int Index { get { return _index; } }
		public TpcWaveformBase PointedCurve { get { return _pointedCurve; } }
		public TpcWaveformBase PressedCurve { get { return _pressedCurve; } }
		/// <summary>
		/// Hides EventArgs.Empty with an instance that holds nulls and an index of -1.
		/// </summary>
		public static readonly new ColorBoxEventArgs Empty = new ColorBoxEventArgs(null, -1, null, null);
	}
}
