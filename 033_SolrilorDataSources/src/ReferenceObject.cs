/*
 * Holds a named reference to channel data, serialized as XML: hardware channel names, stored TPC5
 * file channels, averaging channels, or an int stored as NrOfChannels. The constructor wraps a
 * single item into a one-element list, and Index then points at one entry of that list. Setting
 * Data compares the old and new values by their XML form and, on a real change, rebuilds Children:
 * one child per usable entry, each sharing the same list with its own index. Index is checked
 * against the list present when it is set, so Data must be assigned before Index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Solrilor.Experiment;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.HdfFiles.FileTypes;
using Solrilor.TransPC.Devices;
using Solrilor.Utils;

namespace Solrilor.DataSources
{
	[Serializable]
	public class ReferenceObject : NotifyPropertyChangedBase, Interfaces.Application.IReferenceObject
	{
		private string _name;
		private object _data;
		private int _index = -1;
		private readonly List<Interfaces.Application.IReferenceObject> _childReferences = new List<Interfaces.Application.IReferenceObject>();

		internal ReferenceObject()
		{}
		internal ReferenceObject( string name )
		{
			_name = name;
		}
		internal ReferenceObject( string name, object obj, int index )
			: this( name )
		{
			// A single string, Tpc5FileDescription or AveragingChannel becomes a one-element list;
			// anything else, lists and ints included, is kept as given.
			var value = (obj is string) ? new List<string>() {obj.ToString()}: (obj is Tpc5FileDescription) ? new List<Tpc5FileDescription>() {(Tpc5FileDescription)obj} : (obj is AveragingChannel) ? new List<AveragingChannel>() {(AveragingChannel)obj} : (object)null;
			// _data is set directly, bypassing the Data setter, so no children are built here;
			// children made by EvaluateChildReferences therefore hold the parent's list instance
			// itself.
			_data = (value == null) ? obj : value;
			// Runs after _data is set, so the index is checked against it: a wrapped single item
			// has length 1, so index 0 is kept and index 1 becomes -1.
			Index = index;
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// An equal name returns early; a null current name always goes on to SetProperty.
				if ((_name != null) && (_name.Equals(value))) return;
				SetProperty(ref _name, value);
			}
		}

		/// <summary>
		/// The runtime type of Data picks the XML element name.
		/// </summary>
		[XmlElement("HardwareChannel", typeof(List<string>))]
		[XmlElement("Tpc5FileDescription", typeof(List<Tpc5FileDescription>))]
		[XmlElement("AveragingChannel", typeof(List<AveragingChannel>))]
		[XmlElement("NrOfChannels", typeof(int))]
		public object Data
		{
			get
			{
				return _data;
			}
			set
			{
				// Clearing an already empty value does nothing.
				if ((_data == null) && (value == null)) return;
				if ((value != null) && (_data != null))
				{
					// Both sides are wrapped the same way with the current Name and Index, so a
					// single string and a one-element list holding it compare equal and cause no
					// change.
					var valueSerialized = ObjectHelper.SerializeObjectUTF8( new ReferenceObject( Name, value, Index ) );
					var dataSerialized = ObjectHelper.SerializeObjectUTF8( new ReferenceObject( Name, _data, Index ) );
					if( dataSerialized.Equals( valueSerialized ) ) return;
				}
				
				// The callback rebuilds Children from the new value.
				SetProperty(ref _data, value, (() =>
				{
					EvaluateChildReferences();
				}));
			}
		}

		/// <summary>
		/// For Data that is null or not one of the three list types, the children stay empty.
		/// </summary>
		private void EvaluateChildReferences()
		{
			object data = Data;
			_childReferences.Clear();
			if (data is List<string>)
			{
				var names = (List<string>)data;
				for (int i = 0; i < names.Count; i++)
				{
					var reference =  new ReferenceObject( Name, names, i);
					_childReferences.Add( reference );
				}
			}
			else if (data is List<Tpc5FileDescription>)
			{
				var tpcData = (List<Tpc5FileDescription>)data;
				for (int i = 0; i < tpcData.Count; i++)
				{
					var tpc5FileDescription = tpcData[ i ];
					var path = tpc5FileDescription.FilePath;
					// Entries with no path, a missing file, or a channel or measurement number out
					// of range get no child; the others keep their list position, so with three
					// entries and the second file missing the children have indexes 0 and 2.
					if ( !string.IsNullOrEmpty(path) )
					{
						if( !Path.IsPathRooted( path ) )
						{
							// Relative paths are resolved against the experiment folder.
							path = Path.Combine( ExperimentHandle.ExperimentPath, path );
						}
		
						if (File.Exists(path))
						{
							using (var tpc5FileInfo = new Tpc5FileInfo( path ))
							{
								if (tpc5FileInfo.NrOfChannels > 0 && tpc5FileDescription.Channel >= 0 && tpc5FileDescription.Channel < tpc5FileInfo.NrOfChannels
									&& tpc5FileDescription.MeasurementNumber < tpc5FileInfo.Measurements.Count())
								{
									IChannel channel = tpc5FileInfo.Measurements[ tpc5FileDescription.MeasurementNumber ].Channels[ tpc5FileDescription.Channel ];

									var reference =  new ReferenceObject( Name, tpcData,i );
									_childReferences.Add( reference );
								}
							}
						}
					}
				}
			}
			else if (data is List<AveragingChannel>)
			{
				var names = (List<AveragingChannel>)data;
				for (int i = 0; i < names.Count; i++)
				{
					var reference =  new ReferenceObject( Name, names, i);
					_childReferences.Add( reference );
				}
			}
		}

		[XmlIgnore]
		public Interfaces.Application.IReferenceObject[] Children
		{
			// Returns a copy, so callers cannot change the internal list.
			get { return _childReferences.ToArray(); }
		}

		public int Index
		{
			get
			{
				return _index;
			}
			set
			{
				// With Data null or an int, every index becomes -1.
				_index = CheckIndex(value) ? value : -1;
			}
		}

		[XmlIgnore]
		public int Length
		{
			get
			{
				if (Data is List<string>)
				{
					var names = (List<string>)Data;
					return names.Count;
				}
				if (Data is List<Tpc5FileDescription>)
				{
					var tpcData = (List<Tpc5FileDescription>)Data;
					return tpcData.Count;
				}
				if (Data is List<AveragingChannel>)
				{
					var names = (List<AveragingChannel>)Data;
					return names.Count;
				}
				// Null data or an int gives 0.
				return 0;
			}
		}

		public object Tag
		{
			get; set;
		}

		public bool CheckIndex(int index)
		{
			if (Data is List<string>)
			{
				var names = (List<string>)Data;
				return (index >= 0) && (index < names.Count);
			}
			if (Data is List<Tpc5FileDescription>)
			{
				var tpcData = (List<Tpc5FileDescription>)Data;
				return (index >= 0) && (index < tpcData.Count);
			}
			if (Data is List<AveragingChannel>)
			{
				var names = (List<AveragingChannel>)Data;
				return (index >= 0) && (index < names.Count);
			}
			return false;
		}

		public override string ToString()
		{
			if (Index < 0) return Name;
			// E.g. name "Ch" with index 2 gives "Ch.2"; index -1 gives just "Ch".
			return $"{Name}.{Index}";
		}

		/// <summary>
		/// These explicit members expose the base class's PropertyName and ValuesBefore through
		/// IReferenceObject.
		/// </summary>
		string Interfaces.Application.IReferenceObject.PropertyName
		{
			get { return base.PropertyName; }
		}

		Dictionary<string, object> Interfaces.Application.IReferenceObject.ValuesBefore
		{
			get { return base.ValuesBefore; }
		}
	}
}
