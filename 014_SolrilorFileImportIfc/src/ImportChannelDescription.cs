using Solrilor.MeasurementMetaData;

namespace Solrilor.FileImport.Ifc
{
   /// <summary>
   /// Description of an imported channel.
   /// </summary>
   public class ImportChannelDescription
   {
      private string _channelName;
      private TimeMetaData _tMetaData;
      private AmplitudeMetaData _amplitudeMetaData;
      /// <summary>
      /// With these start values MinRange is greater than MaxRange until a range is set. Any real
      /// value taken as a new minimum or maximum replaces them.
      /// </summary>
      private double _minRange = double.PositiveInfinity;
      private double _maxRange = double.NegativeInfinity;


      /// <summary>
      /// Leaves both metadata objects null and the range at its empty start values.
      /// </summary>
      public ImportChannelDescription() { }

      /// <summary>
      /// Initializes a new instance of ImportChannelDescription class.
      /// </summary>
      /// <param name="ChannelName">The channel name of the measurement file.</param>
      public ImportChannelDescription( string ChannelName, AmplitudeMetaData YMetaData, TimeMetaData tMetaData, double MinRange, double MaxRange )
      {
         this.ChannelName = ChannelName;
         this.YMetaData = YMetaData;
         this.TMetaData = tMetaData;
         this.MinRange = MinRange;
         this.MaxRange = MaxRange;
      }

      /// <summary>
      /// Gets or sets the name of the channel.
      /// </summary>
      public string ChannelName
      {
         get
         {
            return _channelName;
         }
         set
         {
            _channelName = value;
         }
      }

      /// <summary>
      /// True (the default) when the channel has one block, whose time data is then taken from
      /// TMetaData once the file is imported; false when each block brings its own time data.
      /// </summary>
      public bool HasOneBlock { get; set; } = true;

      public string PhysicalUnit
      {
         get
         {
            // Null amplitude metadata gives an empty unit instead of throwing.
            return (YMetaData == null) ? "" : this.YMetaData.PhysicalUnit;
         }
      }

      public TimeMetaData TMetaData
      {
         get
         {
            return _tMetaData;
         }
         set
         {
            this._tMetaData = value;
         }
      }

      public AmplitudeMetaData YMetaData
      {
         get
         {
            return _amplitudeMetaData;
         }
         set
         {
            this._amplitudeMetaData = value;
         }
      }

      public double MinRange
      {
         get
         {
            return _minRange;
         }
         set
         {
            this._minRange = value;
         }
      }

      public double MaxRange
      {
         get
         {
            return _maxRange;
         }
         set
         {
            this._maxRange = value;
         }
      }
   }
}
