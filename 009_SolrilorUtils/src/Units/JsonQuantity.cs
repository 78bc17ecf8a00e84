/*
 * Mirrors Quantity and QuantityInfo as plain settable classes for System.Text.Json, with implicit
 * conversions in both directions so callers can move between the runtime and serialized forms. A
 * JsonQuantity holds a value and a JsonQuantityInfo; each conversion builds new objects from the
 * fields rather than sharing instances.
 */
using Solrilor.Utils.Collections;
using System.Text.Json.Serialization;

namespace Solrilor.Utils.Units
{
    public class JsonQuantity
    {
        public JsonQuantity() { }
        /// <summary>
        /// A quantity without info gets a None info with empty names and unit, so the serialized
        /// Info is never null on this path.
        /// </summary>
        public JsonQuantity(Quantity quantity)
        {
            Value = quantity.Value;
            if(quantity.QuantityInfo != null)
            {
                // The cast runs the implicit operator on JsonQuantityInfo, which builds a new
                // object from the info's three fields.
                Info = (JsonQuantityInfo)quantity.QuantityInfo;
            }   
            else
            {
                Info = new JsonQuantityInfo(QuantityName.None, "", "");
            }
        }

        public JsonQuantity(double value, QuantityInfo info)
        {
            Value = value;
            // Unlike the Quantity constructor, this one keeps a null info as null.
            Info = info == null ? null : (JsonQuantityInfo)info;
        }

        public double Value { get; set; }
        public JsonQuantityInfo Info { get; set; }
        public static implicit operator Quantity(JsonQuantity quantity)
        {
            // Goes through the Quantity constructor that takes a QuantityInfo, so Info is first
            // converted by the implicit operator to QuantityInfo.
            return new Quantity(quantity.Value, quantity.Info);
        }

        public static implicit operator JsonQuantity(Quantity quantity)
        {
            return new JsonQuantity(quantity.Value, quantity.QuantityInfo);
        }
    }

    public class JsonQuantityInfo
    {
        private string _unit;

        public JsonQuantityInfo() { }

        public JsonQuantityInfo(QuantityName quantityName, string customQuantityName, string unit)
        {
            QuantityName = quantityName;
            CustomQuantityName = customQuantityName;
            Unit = unit;
        }

        public JsonQuantityInfo(QuantityInfo unitInfo) : this(unitInfo.QuantityName, unitInfo.CustomQuantityName, unitInfo.Unit) { }

        /// <summary>
        /// Writes and reads the enum by its member name instead of its number.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public QuantityName QuantityName { get; set; }
        public string CustomQuantityName { get; set; }
        public string Unit 
        { 
            // A null or empty unit reads back as "", so consumers never see null.
            get { return string.IsNullOrEmpty(_unit) ? "" : _unit; }
            set { _unit = value; }
        }

        public static implicit operator QuantityInfo(JsonQuantityInfo info)
        {
            return new QuantityInfo(info.QuantityName, info.CustomQuantityName, info.Unit);
        }

        public static implicit operator JsonQuantityInfo(QuantityInfo info)
        {
            return new JsonQuantityInfo(info.QuantityName, info.CustomQuantityName, info.Unit);
        }
    }
}
