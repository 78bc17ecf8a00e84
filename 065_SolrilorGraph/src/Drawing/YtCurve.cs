#region Using directives

using System.Collections.Generic;
using System.Drawing;

#endregion

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// YtCurve
    /// eine Variable eines Datensatzes als Funktion der Zeit.
    /// Es kann mehrere Blöcke mit Datenpaaren enthalten (de: Datenlücken).
    /// </summary>
    public class YtCurve : AbstractTimeCurve
    {
        public YtCurve()
        {
            // An empty list is valid. The curve then has no data to draw.
            dataSet = new List<AbstractTimeData>();
        }

        public YtCurve( AbstractTimeData data )
        :   this()
        {
            dataSet.Add( data );
        }

        public YtCurve( params AbstractTimeData[] data )
        :   this()
        {
            dataSet.AddRange( data );
        }

        public YtCurve( Color color, string name )
        :   this()
        {
            Color = color;
            Name  = name;
        }
		
		public YtCurve( Color color, string name, AbstractTimeData data )
		:   this( color, name )
		{
			dataSet.Add( data );
		}
		
		public YtCurve( Color color, string name, params AbstractTimeData[] data )
		:   this( color, name )
		{
			dataSet.AddRange( data );
		}
		
        /// <summary>
        /// verwirft die zu dieser Kurve gehörenden Daten
        /// </summary>
        public void ClearData()
        {
            dataSet.Clear();
            // Discards the parts computed from the old data before the redraw is requested.
            ResetDrawing();
            NeedsRedraw();
        }

        /// <summary>
        /// fügt der zu dieser Kurve gehörenden Daten einen Datensatz hinzu
        /// </summary>
        public void AddData( AbstractTimeData data )
        {
            dataSet.Add( data );
            ResetDrawing();
            NeedsRedraw();
        }

        public void SetData( AbstractTimeData data )
        {
        	// Clearing first and then going through AddData resets and redraws only once.
        	dataSet.Clear();
            AddData( data );
        }

        protected override List<AbstractTimeData> OnGetData()
        {
            // Returns the live list, not a copy, so changes to it bypass ResetDrawing.
            return dataSet;
        }

        protected List<AbstractTimeData> dataSet;
    }
}
