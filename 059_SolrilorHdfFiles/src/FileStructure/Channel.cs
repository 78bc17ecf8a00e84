/*
 * Represents a channel whose metadata is stored as attributes of an HDF5 group and cached in
 * fields. Init loads those fields, and each setter writes the attribute and then the field while
 * holding the file's SyncRoot lock. The analog and marker masks split each raw sample into analog
 * bits and marker bits, and the resolution and marker bit counts are derived from them. Raw values
 * become physical values in two linear steps, binary to volt and then volt to physical. Blocks are
 * read from the "blocks" subgroup, and any binary block definitions inside them are expanded into
 * ResolvedXmlBlocks, which Blocks returns in preference to the stored blocks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Solrilor.HdfFiles;
using HDF5;

namespace Solrilor.HdfFiles.FileStructure {
	public class Channel : IChannel {
		private string _name;
		private string _deviceName;
		private int _analogMask;
		private int _markerMask;
		private int _numberOfMarkerBits;
        private double _binaryToVoltFactor;
        private double _binaryToVoltConstant;
        private double _voltToPhysicalFactor;
        private double _voltToPhysicalConstant;
        private string _physicalUnit;
        private string _markerNames;
        private double _rangeMin;
        private double _rangeMax;

       

        private string _comparator;
        private double _comparatorLevel;
        private double _comparatorHysteresis;
        private string _uniqueInputID;
        private string _channelType;
        private string _operationMode;
        private string _channelName;
        private string _channelDescription;
        private string _triggerMode;

		/// <summary>
		/// Holds the Block items of the "blocks" subgroup. Init fills it, and the AppendBlock
		/// overloads add new items to it.
		/// </summary>
		private SubItems<IBlock> _blocks;
		private readonly IMeasurement _measurement;
		private readonly Group _hdfGroup;
		private AttributeDictionary _hdfAttribute;
		private int _colorArgbValue;
		/// <summary>
		/// Sum of the BlockLength of every block loaded by the factory in Init. It is reset to zero
		/// at the start of each Init.
		/// </summary>
		private long _totalBlockLength;

        /// <summary>
        /// TPC6 supports blocks based on xml definition, that cannot be isolated and therefore has to be stored in 
        /// a virtual collection that resolves the blck blocks into the xml blocks
        /// </summary>
        [Browsable(false)]
        public List<IBlock> ResolvedXmlBlocks { get; set; } = new List<IBlock>();


        /// <summary>
        /// Instructs the file to create the meta data objects of the blocks during initialization.
        /// </summary>
        internal Channel(IMeasurement measurement, Group hdfGroup) : this(measurement, hdfGroup, true){}

        /// <summary>
        /// Instructs the file to create the meta data objects of the blocks during initialization 
        /// if instructed.
        /// </summary>
        internal Channel(IMeasurement measurement, Group hdfGroup, bool initializeBlocks) {
			// Opening an existing channel. _name stays null so Init can take it from the "name"
			// attribute, and Init(false, …) replaces the zero masks set here with the values
			// stored in the file.
			_measurement = measurement;
			_hdfGroup = hdfGroup;
			_name = null;
			_blocks = new SubItems<IBlock>();
			_analogMask = 0;
            _markerMask = 0;
            Init(false, initializeBlocks);
		}

		/// <summary>
		/// Creates a channel with both masks at zero. HasRawData is therefore false, and Init
		/// writes no mask attributes.
		/// </summary>
		internal Channel(IMeasurement measurement, Group hdfGroup, string displayName) {
			_measurement = measurement;
			_hdfGroup = hdfGroup;
			_name = displayName;
			_blocks = new SubItems<IBlock>();
			_analogMask = 0;
            _markerMask = 0;
			Init(true, true);
		}

        internal Channel(IMeasurement measurement, Group hdfGroup, string displayName, IChannel templateChannel) {
            _measurement = measurement;
            _hdfGroup = hdfGroup;
            // The Name setter writes through _hdfGroup.Attributes, so it works before Init. Init
            // then reads the same "name" attribute back. SetMetaData has to come after Init
            // because the setters it calls need _hdfAttribute.
            Name = templateChannel.Name;
            _blocks = new SubItems<IBlock>();
            _analogMask = templateChannel.AnalogMask;
            _markerMask = templateChannel.MarkerMask;
            Init(true, true);
            SetMetaData(templateChannel, false);
        }

		internal Channel(IMeasurement measurement, Group hdfGroup, string displayName, int analogMask, int markerMask) {
			_measurement = measurement;
			_hdfGroup = hdfGroup;
			_name = displayName;
			_blocks = new SubItems<IBlock>();
			_analogMask = analogMask;
			_markerMask = markerMask;
			// Init rejects overlapping masks and writes both masks to the file when either one is
			// nonzero.
			Init(true, true);
		}

		public Group HdfGroup {
			get { return _hdfGroup; }
		}

		public int AnalogMask {
			get { return _analogMask; }
		}

		public int MarkerMask {
			get { return _markerMask; }
		}

		public int NumberOfMarkerBits {
			get { return _numberOfMarkerBits; }
		}

		public int ResolutionInBits {
			get { return resolutionInBits; }
		}

        public double BinToVoltFactor {
			get { return _binaryToVoltFactor; }
			set {
				lock (_measurement.File.SyncRoot) {
					// Without raw data only the identity factor 1.0 is accepted. The attribute is
					// written before the field, so if the write throws, the cached value stays as
					// it was.
					if (!HasRawData && value != 1.0) {
						throw new InvalidOperationException(ResTpc5File.BinToVoltFactorCanOnlyBeSetIfTheChannelsHasRawData);
					}
					_hdfAttribute.SetScalar("binToVoltFactor", value);
					_binaryToVoltFactor = value;
				}
			}
		}

        public double BinToVoltConstant {
			get { return _binaryToVoltConstant; }
			set {
				lock (_measurement.File.SyncRoot) {
					// Without raw data only the identity constant 0.0 is accepted, just as the
					// factor accepts only 1.0.
					if (!HasRawData && value != 0.0) {
						throw new InvalidOperationException(ResTpc5File.BinToVoltConstantCanOnlyBeSetIfTheChannelsHasRawData);
					}
					_hdfAttribute.SetScalar("binToVoltConstant", value);
					_binaryToVoltConstant = value;
				}
			}
		}

        public double BinToPhysicalFactor {
            // The two linear steps combine as physical = (bin·bf + bc)·vf + vc, so the factor is
            // bf·vf. For example, bf=0.001 and vf=100 give 0.1.
            get { return _binaryToVoltFactor * _voltToPhysicalFactor; }
        }

        public double BinToPhysicalConstant
        {
			// The constant is bc·vf + vc. For example, bc=0, vf=100 and vc=5 give 5, so binary 0
			// maps to physical 5.
			get { return _binaryToVoltConstant * _voltToPhysicalFactor + _voltToPhysicalConstant; }
		}

        public double VoltToPhysicalFactor {
			get { return _voltToPhysicalFactor; }
			set {
				lock (_measurement.File.SyncRoot) {
					_hdfAttribute.SetScalar("voltToPhysicalFactor", value);
					_voltToPhysicalFactor = value;
				}
			}
		}

        public double VoltToPhysicalConstant {
			get { return _voltToPhysicalConstant; }
			set {
				lock (_measurement.File.SyncRoot) {
					_hdfAttribute.SetScalar("voltToPhysicalConstant", value);
					_voltToPhysicalConstant = value;
				}
			}
		}

		public string PhysicalUnit {
			get { return _physicalUnit; }
			set {
				lock (_measurement.File.SyncRoot) {
					_hdfAttribute.SetScalar("physicalUnit", value);
					_physicalUnit = value;
				}
			}
		}

		public bool HasRawData {
			// True when either mask has any bit set.
			get { return (_analogMask | _markerMask) != 0; }
		}

		public string MarkerNames {
			get { return _markerNames; }
			set {
				lock (_measurement.File.SyncRoot) {
					_hdfAttribute.SetScalar("markerNames", value);
					_markerNames = value;
				}
			}
		}
 
		public double RangeMin {
			get {
				// NaN means no rangeMin is stored. With raw data, the minimum is derived as the
				// physical value of binary 0. Without raw data, NaN is returned.
				if (double.IsNaN(_rangeMin) && HasRawData) {
					return BinToPhysicalConstant;
				}
				return _rangeMin;
			}
			set {
				lock (_measurement.File.SyncRoot) {
					_hdfAttribute.SetScalar("rangeMin", value);
					_rangeMin = value;
				}
			}
		}

		public double RangeMax {
			get {
				if (double.IsNaN(_rangeMax) && HasRawData) {
					// The maximum is derived as the physical value of the number AnalogMask. For
					// example, AnalogMask 0x0FFF (4095) with factor 0.1 and constant 5 gives
					// 414.5.
					return BinToPhysicalConstant + AnalogMask * BinToPhysicalFactor;
                }
				return _rangeMax;
			}
			set {
				lock (_measurement.File.SyncRoot) {
					_hdfAttribute.SetScalar("rangeMax", value);
					_rangeMax = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the color that represents this channel in the TPC file viewer.
		/// </summary>
		// Property of the channel object rather than the block object because the block is not accessible in
		// the Viewer when creating the channel list.
		public int ArgbValue {
			get { return _colorArgbValue; }
			set {
				lock (_measurement.File.SyncRoot) {
					_hdfAttribute.SetScalar("color", value);
					_colorArgbValue = value;
				}
			}
		}
        public string Comparator
        {
            get{
                return _comparator;
            }
            set{
                lock (_measurement.File.SyncRoot){
                    _hdfAttribute.SetScalar("Comparator",value);
                     _comparator = value;
                }
            }
        }


        public double ComparatorLevel
        {
            get{
                return _comparatorLevel;
            }
            set{
                 lock (_measurement.File.SyncRoot){
                    _hdfAttribute.SetScalar("ComparatorLevel",value);
                     _comparatorLevel = value;
                }
            }
        }


        public double ComparatorHysteresis
        {
            get{
                return _comparatorHysteresis;
            }
            set{
                lock (_measurement.File.SyncRoot){
                    _hdfAttribute.SetScalar("ComparatorHysteresis",value);
                     _comparatorHysteresis = value;
                }
            }
        }
        [Browsable(false)]
        public string UniqueInputID
        {
            get{
                return _uniqueInputID;
            }
            set{
                lock (_measurement.File.SyncRoot){
                    _hdfAttribute.SetScalar("UniqueInputID",value);
                     _uniqueInputID = value;
                }
            }
        }

        public string ChannelType
        {
            get{
                return _channelType;
            }
            set{
                lock (_measurement.File.SyncRoot){
                    _hdfAttribute.SetScalar("ChannelType",value);
                     _channelType = value;
                }
            }
        }
        [Browsable(false)]
        public string OperationMode
        {
            get{
                return _operationMode;
            }
            set{
                lock (_measurement.File.SyncRoot){
                    _hdfAttribute.SetScalar("OperationMode",value);
                     _operationMode = value;
                }
            }
        }

        public string ChannelName
        {
            get{
                return _channelName;
            }
            set{
                lock (_measurement.File.SyncRoot){
                    _hdfAttribute.SetScalar("ChannelName",value);
                     _channelName = value;
                }
            }
        }

        [Browsable(false)]
        public string ChannelDescription
        {
            get{
                return _channelDescription;
            }
            set{
                lock (_measurement.File.SyncRoot){
                    _hdfAttribute.SetScalar("ChannelDescription",value);
                     _channelDescription = value;
                }
            }
        }

        public string TriggerMode
        {
            get{
                return _triggerMode;
            }
            set{
                lock (_measurement.File.SyncRoot){
                    _hdfAttribute.SetScalar("TriggerMode",value);
                     _triggerMode = value;
                }
            }
        }
		#region IChannel Members

		[Browsable(false)]
		public IMeasurement Measurement {
			get { return _measurement; }
		}

		[Browsable(false)]
		public ReadOnlyCollection<IBlock> Blocks {
			get {
                // The expanded binary-block list takes precedence whenever it is non-empty. A new
                // ReadOnlyCollection is created on each call, and it wraps the list rather than
                // copying it.
                if (ResolvedXmlBlocks != null && ResolvedXmlBlocks.Count > 0)
                {
                    return new ReadOnlyCollection<IBlock>(ResolvedXmlBlocks);
                }
                else{
				    return _blocks.ItemsReadOnly;
                }
			}
		}

		public string Name {
			get {
				// Null means the name has not been loaded yet. After the first read it is never
				// null, because a missing attribute gives "".
				if (_name == null) {
					_name = _hdfGroup.Attributes.GetScalarOpt<string>("name", "");
				}
				return _name;
			}
			set {
				lock (_measurement.File.SyncRoot) {
					_hdfGroup.Attributes.SetScalar("name", value);
					_name = value;
				}
			}
		}

		public string DeviceName {
			get {
				if (_deviceName == null) {
					// Any exception while reading the attribute falls back to "", so this getter
					// never throws on a bad "deviceName".
					try {
						_deviceName = _hdfGroup.Attributes.GetScalarOpt<string>("deviceName", "");
					} catch {
						_deviceName = "";
					}
				}
				return _deviceName;
			}
			set {
				lock (_measurement.File.SyncRoot) {
					_hdfGroup.Attributes.SetScalar("deviceName", value);
					_deviceName = value;
				}
			}
		}

		public long TotalBlockLength {
			get { return _totalBlockLength; }
		}
		#endregion

        private int resolutionInBits;
		

		#region private methods
		/// <summary>
		/// Counts all set bits. The cast to uint makes the shift logical, so the sign bit is
		/// counted and the loop ends. For example, 0b1011 gives 3.
		/// </summary>
		private static int CountBits(int mask) {
			uint bits = (uint)mask;
			int count = 0;
			while (bits != 0) {
				if ((bits & 0x01) != 0) {
					count++;
				}
				bits = bits >> 1;
			}

			return count;
		}

		/// <summary>
		/// Counts the single run of set bits. Trailing zeros are skipped first, then the ones are
		/// counted, and any set bit left after the run throws. For example, 0x0FF0 gives 8, while
		/// 0x0F0F throws.
		/// </summary>
		private static int CountBitsConsecutive(int mask) {
			uint bits = (uint)mask;
			// Without this early return, the zero-skipping loop below would never end for a mask
			// of 0.
			if (bits == 0) {
				return 0;
			}
			// Move until the first set bit
			while ((bits & 0x01) == 0) {
				bits = bits >> 1;
			}

			// Count the consecutive bits
			int count = 0;
			while ((bits & 0x01) != 0) {
				bits = bits >> 1;
				count++;
			}

			if (bits != 0) {
				throw new ArgumentOutOfRangeException("mask", ResTpc5File.BitsInTheMaskAreNotConsecutive);
			}

			return count;
		}

		private void UpdateMasks(int analogMask, int markerMask) {
			// All checks and derived counts are worked out before any field is assigned. A
			// rejected mask therefore leaves the channel's state and its attributes unchanged.
			if ((analogMask & markerMask) != 0) {
				throw new ArgumentOutOfRangeException("analogMask", ResTpc5File.TheAnalogAndMarkerMaskOverlap);
			}

			resolutionInBits = CountBitsConsecutive(analogMask);
			_numberOfMarkerBits = CountBits(markerMask);
			_analogMask = analogMask;
			_markerMask = markerMask;

			_hdfAttribute.SetScalar("analogMask", analogMask);
			_hdfAttribute.SetScalar("markerMask", markerMask);
        }

        private void Init(bool createNew, bool initializeBlocks) {
			// This must be assigned first, because every setter and attribute read below goes
			// through _hdfAttribute.
			_hdfAttribute = _hdfGroup.Attributes;
			if (!createNew) {
				// For an existing channel, the stored masks replace the constructor's zeros. A
				// missing attribute means no raw data.
				_analogMask = _hdfAttribute.GetScalarOpt<int>("analogMask", 0);
				_markerMask = _hdfAttribute.GetScalarOpt<int>("markerMask", 0);
			}

			if ((_analogMask & _markerMask) != 0) {
				throw new ArgumentOutOfRangeException("analogMask", ResTpc5File.TheAnalogAndMarkerMaskOverlap);
			}
			resolutionInBits = CountBitsConsecutive(_analogMask);
			_numberOfMarkerBits = CountBits(_markerMask);

			// Mask attributes are written only for new channels that actually have raw data.
			if (createNew && HasRawData) {
				_hdfAttribute.SetScalar("analogMask", _analogMask);
				_hdfAttribute.SetScalar("markerMask", _markerMask);
			}

			// The value already in _name is the fallback, so a display name passed to a
			// constructor survives when the file has no "name" attribute.
			_name = _hdfAttribute.GetScalarOpt<string>("name", _name);
			_deviceName = _hdfAttribute.GetScalarOpt<string>("deviceName", _deviceName);
			_binaryToVoltFactor = _hdfAttribute.GetScalarOpt<double>("binToVoltFactor", 1.0);
			_binaryToVoltConstant = _hdfAttribute.GetScalarOpt<double>("binToVoltConstant", 0.0);
			_voltToPhysicalFactor = _hdfAttribute.GetScalarOpt<double>("voltToPhysicalFactor", 1.0);
			_voltToPhysicalConstant = _hdfAttribute.GetScalarOpt<double>("voltToPhysicalConstant", 0.0);
			_physicalUnit = _hdfAttribute.GetScalarOpt<string>("physicalUnit", "");
			// NaN marks a range that is not stored, which lets RangeMin and RangeMax derive their
			// values from the masks and scaling.
			_rangeMin = _hdfAttribute.GetScalarOpt<double>("rangeMin", double.NaN);
			_rangeMax = _hdfAttribute.GetScalarOpt<double>("rangeMax", double.NaN);
			_markerNames = _hdfAttribute.GetScalarOpt<string>("markerNames", "");
            _uniqueInputID = _hdfAttribute.GetScalarOpt<string>("UniqueInputID","");
            _channelType = _hdfAttribute.GetScalarOpt<string>("ChannelType","");
            _operationMode = _hdfAttribute.GetScalarOpt<string>("OperationMode","");
            _channelName = _hdfAttribute.GetScalarOpt<string>("ChannelName","");
            _channelDescription = _hdfAttribute.GetScalarOpt<string>("ChannelDescription","");
            _triggerMode = _hdfAttribute.GetScalarOpt<string>("TriggerMode","");

            _comparator = _hdfAttribute.GetScalarOpt<string>("Comparator","");
            _comparatorLevel = _hdfAttribute.GetScalarOpt<double>("ComparatorLevel",0.0);
            _comparatorHysteresis = _hdfAttribute.GetScalarOpt<double>("ComparatorHysteresis",0.0);

			_colorArgbValue = _hdfAttribute.GetScalarOpt<int>("color", 0);

			_totalBlockLength = 0;

			if (initializeBlocks) {
				_blocks.Init(
					_hdfGroup,
					"blocks",
                    "B",
					delegate (Group hdfItem) {
						Block block = new Block(this, hdfItem, 0, false);
						// Each block the container creates through this factory adds its length to
						// _totalBlockLength.
						_totalBlockLength += block.BlockLength;
                        // if binary blocks were detected, make them transparent by putting them into another container
                        // do not change the collection Blocks - this is defined by the interface and used when storing
                        if (block.BlockDefinitions != null)
                        {
                            // Each binary definition at index i becomes its own Blk5Block that
                            // refers back to the containing block, so a block with three
                            // definitions adds three entries.
                            for (int i = 0; i < block.BlockDefinitions.Count; i++)
                            {
                                // looping trough all definitions in the group
                                BinaryBlock def = block.BlockDefinitions[i];
                                // and convert each to a blk5 format block with all needed information
                                Blk5Block extendedBlock = new Blk5Block(this, block, i, def);
                                this.ResolvedXmlBlocks.Add(extendedBlock);
                            }
                        }
						return block;
					});
			}
		}

        
        /// <summary>
        /// Removes the blocks with the given names after the file is saved. With an open filestream
        /// the deletion is not possible due to a lock on the file. Same error if an open object is referenced
        /// when saving.
        /// </summary>
        /// <param name="groupNames">list with all names of the groups that should be deleted in the block namespace</param>
        public void RemoveBlocks(List<string> groupNames)
        {
            // Removes the groups one at a time, in list order, through RemoveBlock.
            foreach (string name in groupNames)
            {
                    RemoveBlock(name);
             }
            
        }

        /// <summary>
        /// Removes the blocks with the given groupname after the file is saved. With an open filestream
        /// the deletion is not possible due to a lock on the file. Same error if an open object is referenced
        /// when saving.
        /// </summary>
        /// <param name="groupName">name of the group that should be deleted in the block namespace</param>
        public void RemoveBlock(string groupName)
        { 
                // Acts directly on the HDF group that holds the block subgroups, looking the block
                // up by its group name.
                this._blocks.hdfGroup.Groups.Remove(groupName);  
        }
        /// <summary>
        /// In some cases the block may not be properly copied to its location and must be removed manually
        /// from the dictionary. This function detects the last group entry in the dictionary of the
        /// block set and closes it.
        /// </summary>
        public void RemoveCurrentBlockFromDictionary()
        {
            string name = null;
            bool result = false;
            // After the loop, name holds the last key in enumeration order, or null when there are
            // no groups, in which case nothing is done.
            foreach (string modName in this._blocks.hdfGroup.Groups.Keys)
            {
                // remember the last entry
                name = modName;  
            }
            if (!String.IsNullOrEmpty(name))
            {
                // reinialize the handle to the block and check state
                Group grp = this._blocks.hdfGroup.Groups.OpenCreate(name);
                try
                {
                    // try to close the group. Close returns a boolean that informs about success
                    result = this._blocks.hdfGroup.CloseGroup(name);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
        }

        #endregion
        #region IChannel Members


       
		/// <seealso cref="IChannel.AppendBlock()"/>
		public IBlock AppendBlock() {
			lock (_measurement.File.SyncRoot) {
				// Each AppendBlock overload takes the file lock and asks the container to append a
				// new item built by the given factory.
				return _blocks.AppendNew((hdfItem, displayName) => new Block(this, hdfItem, -1, false), true);
            }
		}

        /// <seealso cref="IChannel.AppendBlock()"/>
        public IBlock AppendBlock(BlockCreationInformation information)
        {
            lock (_measurement.File.SyncRoot)
            {
                // Passes the caller's UseDouble choice on to the new block.
                return _blocks.AppendNew((hdfItem, displayName) => new Block(this, hdfItem, -1, information.UseDouble), true);
            }
        }

		/// <seealso cref="IChannel.AppendBlock()"/>
		public IBlock AppendBlock(long blockLength) {
			// The length is checked before the lock is taken, so zero or negative lengths are
			// rejected without touching the file.
			if (blockLength <= 0) {
				throw new ArgumentOutOfRangeException("blockLength", ResTpc5File.TheLengthOfABlockMustBePositive);
			}

			lock (_measurement.File.SyncRoot) {
				return _blocks.AppendNew((hdfItem, displayName) => new Block(this, hdfItem, blockLength, false), true);
			}
		}


        /// <seealso cref="IChannel.AppendBlock()"/>
        public IBlock AppendBlock(IBlock templateBlock, bool copyData) {
			lock (_measurement.File.SyncRoot) {
				// Builds the new block from templateBlock and copies its data only when copyData
				// is true.
				return _blocks.AppendNew((hdfItem, displayName) => new Block (this, hdfItem, templateBlock, 0, copyData), true);
			}
		}

		/// <seealso cref="IChannel.SetMetaData()"/>
		public void SetMetaData(IChannel sourceChannel, bool copyName) {
			// Copying a channel onto itself does nothing.
			if (sourceChannel == this) {
				return;
			}

			// These setters throw on values other than 1.0 and 0.0 when this channel has no raw
			// data, so they are copied only when it has raw data.
			if (HasRawData) {
				BinToVoltFactor = sourceChannel.BinToVoltFactor;
				BinToVoltConstant = sourceChannel.BinToVoltConstant;
			}
			VoltToPhysicalFactor = sourceChannel.VoltToPhysicalFactor;
			VoltToPhysicalConstant = sourceChannel.VoltToPhysicalConstant;
			PhysicalUnit = sourceChannel.PhysicalUnit;
			if (copyName) {
				Name = sourceChannel.Name;
			}
			DeviceName = sourceChannel.DeviceName;

			Channel c = sourceChannel as Channel;
			// Range and marker names are copied only from a Channel. The source's RangeMin and
			// RangeMax may be derived values, and they are stored here as explicit attributes
			// rather than NaN.
			if (c != null) {
				RangeMin = c.RangeMin;
				RangeMax = c.RangeMax;
				MarkerNames = c.MarkerNames;
			}
		}

        #endregion

      
    }
}
