/*
 * Defines two parameter types derived from SFuncParam that throw on any get or set of Unit or
 * Value, plus a named, mutable group of SFuncID items. Each parameter passes an empty unit and 0d
 * to the base constructor, and the group shows its name through ToString.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Solrilor.FFT;
using Solrilor.ScalarTables.Common;

namespace Solrilor.ScalarTables.ScalarTableA
{
    public class SFuncWaveformParam : SFuncParam
    {
        private const string NOT_SUPPORTED_ERROR = "WaveformParameter dont have Units or DefaultValues.";

        /// <summary>
        /// The empty unit and 0d go to the base, but the overrides below throw, so neither can be
        /// read back through Unit or Value.
        /// </summary>
        public SFuncWaveformParam(string name)
            :base(name, "", 0d)
        { }

        public override string Unit
        {
            get
            {
                throw new Exception(NOT_SUPPORTED_ERROR);
            }
            set
            {
                throw new Exception(NOT_SUPPORTED_ERROR);
            }
        }

        /// <summary>
        /// Both accessors throw, so callers handling SFuncParam values generically must check for
        /// this type before touching Value.
        /// </summary>
        public override object Value
        {
            get
            {
                throw new Exception(NOT_SUPPORTED_ERROR);
            }
            set
            {
                throw new Exception(NOT_SUPPORTED_ERROR);
            }
        }        
    }

    public class SFuncCheckBoxParam : SFuncParam
    {
        private const string NOT_SUPPORTED_ERROR = "WaveformParameter dont have Units or DefaultValues.";

        /// <summary>
        /// Same pattern as SFuncWaveformParam: base gets an empty unit and 0d, and Unit and Value
        /// throw.
        /// </summary>
        public SFuncCheckBoxParam(string name)
            :base(name,"",0d)
        { }

        public override string Unit
        {
            get
            {
                throw new Exception(NOT_SUPPORTED_ERROR);
            }
            set
            {
                throw new Exception(NOT_SUPPORTED_ERROR);
            }
        }

        public override object Value
        {
            get
            {
                throw new Exception(NOT_SUPPORTED_ERROR);
            }
            set
            {
                throw new Exception(NOT_SUPPORTED_ERROR);
            }
        }
    }

    public class SFuncGroup
    {
        private string _name;
        private List<SFuncID> _items;

        /// <summary>
        /// Starting with "no name" and an empty list keeps Name and Items non-null until a setter
        /// replaces them.
        /// </summary>
        public SFuncGroup()
        {
            _name = "no name";
            _items = new List<SFuncID>();
        }

        public SFuncGroup(string name)
        {
            _name = name;
            _items = new List<SFuncID>();
        }


        public SFuncGroup(string name,IEnumerable<SFuncID> items)
        {
            _name  = name;
            // Copies the sequence, so later changes to the caller's collection don't reach the
            // group; a null sequence makes the List constructor throw.
            _items = new List<SFuncID>(items);
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public List<SFuncID> Items
        {
            get { return _items; }
            // Stores the given list as is, without copying, so the caller and the group share one
            // list.
            set { _items = value; }
        }

        public override string ToString()
        {
            return _name;
        }
   
    }
}
