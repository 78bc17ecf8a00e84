/*
 * Groups a channel's blocks with its amplitude metadata. The mask, scaling and unit properties
 * read straight from the AmplitudeMetaData, so it must be supplied through the constructor or
 * YMetaData before those properties are read. The parameterless constructor leaves it null, and
 * reading them then throws a NullReferenceException. Name and the min/max range are plain stored
 * values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solrilor.FileExport.Ifc;
using Solrilor.MeasurementMetaData;

namespace Solrilor.FileImport.Classes
{
    public class Channel :IChannel
    {
		double _MinRange;
		double _MaxRange;
		string _ChannelName;
		readonly List<IBlock> _blocks = new List<IBlock>();
		AmplitudeMetaData _yMetaData;

		public Channel(){}

		public Channel(AmplitudeMetaData yMetaData, List<IBlock> blocks)
		{
			_yMetaData = yMetaData;
			// The caller's list is kept rather than copied, so later changes to that list show up
			// in Blocks.
			_blocks = blocks;
		}

		public AmplitudeMetaData YMetaData
		{
			set { _yMetaData = value; }
		}

		public string Name
		{
			get { return _ChannelName; }
			set { _ChannelName = value; }
		}

		public int AnalogMask
		{
			get { return _yMetaData.AnalogMask; }
		}

		public int MarkerMask
		{
			get { return _yMetaData.MarkerMask; }
		}

		public double BinToVoltFactor
		{
			get { return _yMetaData .BinToVoltFactor ; }
		}

		public double BinToVoltConstant
		{
			get { return _yMetaData .BinToVoltConstant ; }
		}

		public double VoltToPhysicalFactor
		{
			get { return _yMetaData .VoltToPhysicalFactor ; }
		}

		public double VoltToPhysicalConstant
		{
			get { throw new NotImplementedException(); }
		}

		public string PhysicalUnit
		{
			get { return _yMetaData .PhysicalUnit ; }
		}

		public bool HasRawData
		{
			// Only the first block is checked: an empty channel reports false, and otherwise the
			// first block's HasRawData decides the answer.
			get { return ((_blocks.Count > 0) && (_blocks[(0)].HasRawData)); }
		}
		public IList<IBlock> Blocks
		{
			// Each call wraps the internal list in a new read-only view, which reflects later
			// AddBlock calls but cannot itself add or remove blocks.
			get { return new ReadOnlyCollection<IBlock>(_blocks); }
		}

		public void AddBlock(IBlock block)
		{
			_blocks.Add(block);
		}

		public bool HasSameBlocks(IChannel otherChannel)
		{
			throw new NotImplementedException();		
		}

		public bool IsHardwareChannel
		{
			get { return false; }
		}

		public IHardwareChannelInfo HardwareChannelInfo
		{
			get { throw new NotImplementedException(); }
		}

		public IFileChannelInfo FileChannelInfo
		{
			get { throw new NotImplementedException(); }
		}

		public IList<string> MarkerNames
		{
			get { throw new NotImplementedException(); }
		}

		public double MinRange
		{
			get { return _MinRange; }
			set { _MinRange = value; }
		}

		public double MaxRange
		{
			get { return _MaxRange; }
			set { _MaxRange = value; }
		}
	}
}
