/*
 * Keeps a process-wide registry of physical units, grouped by unit-system name and keyed by
 * quantity name plus custom quantity name, together with a separate table of default units per
 * system. Most lookups and setters have overloads that fall back to the "default" system.
 * Quantities are registered with Add and then found again by name, by info, by dimension list or
 * by a unit symbol; TryGetQuantityNameFromUnit tries exact prefix symbols before handing the unit
 * text to UnitParser. SetDefaultUnit stores a unit per quantity and raises DefaultUnitChanged with
 * the previous and new info. Quantity reads this singleton through Instance to convert and compare
 * values.
 */
using Solrilor.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.Utils.Units
{
    /// <summary>
    /// Maps a unit-system name to the physical units registered in it, one per quantity key.
    /// </summary>
    internal class UnitSystemTable : Dictionary<string, Dictionary<QuantityKey, PhysicalUnit>> { }
    /// <summary>
    /// Maps a unit-system name to the default unit text chosen for each quantity key.
    /// </summary>
    internal class DefaultUnitTable : Dictionary<string, Dictionary<QuantityKey, string>> { }

    /// <summary>
    /// Identifies a quantity regardless of unit, so both tables can be keyed by name and custom
    /// name only.
    /// </summary>
    internal class QuantityKey : IEquatable<QuantityKey> 
    {
        public QuantityKey(QuantityInfo info) 
        {
            QuantityName = info.QuantityName;
            CustomQuantityName = info.CustomQuantityName;
        }

        public QuantityKey(QuantityName quantityName, string customQuantityName)
        {
            QuantityName = quantityName;
            CustomQuantityName = customQuantityName;
        }

        public QuantityName QuantityName { get; set; }
        public string CustomQuantityName { get; set; }

        public bool Equals(QuantityKey? other)
        {
            return GetHashCode() == other.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            if (!(obj is QuantityKey))
            {
                return false;
            }

            return Equals((QuantityKey)obj);
        }

        /// <summary>
        /// The custom name is folded in only when it is non-empty, so a null and an empty custom
        /// name give the same hash. Example: a name hash of 3 with custom text hashing to 10 gives
        /// 3 * 7 + 10 = 31.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = QuantityName.GetHashCode();
            if (!string.IsNullOrEmpty(CustomQuantityName))
            {
                hashCode = (hashCode * 7) + CustomQuantityName.GetHashCode();
            }
            return hashCode;
        }
    }

    public class PhysicalUnitManager
    {
        public const string DefaultUnitSystem = "default";
        /// <summary>
        /// Both tables are filled lazily: a system's inner dictionary is created the first time
        /// something is added to it.
        /// </summary>
        private UnitSystemTable _unitSystemTable = new UnitSystemTable();
        private DefaultUnitTable _defaultUnits = new DefaultUnitTable();

        private static readonly Lazy<PhysicalUnitManager> _instance = new Lazy<PhysicalUnitManager>(() => new PhysicalUnitManager());

        private PhysicalUnitManager() { }

        /// <summary>
        /// Reads IsValueCreated before Value so that only the access which actually creates the
        /// instance also constructs a DefaultQuantityCreator.
        /// </summary>
        public static PhysicalUnitManager Instance
        {
            get 
            { 
                var isCreated = _instance.IsValueCreated;
                var instance = _instance.Value;
                if(!isCreated)
                {
                    new DefaultQuantityCreator();
                }
                return instance; 
            }
        }

        /// <summary>
        /// Optional text override used by RenderQuantityNameAsHumanReadable; a null or empty result
        /// falls through to the built-in resource texts.
        /// </summary>
        public Func<QuantityName, string> QuantityNameToTextFunc { get; set; }

        public void Clear()
        {
            _unitSystemTable.Clear();
            _defaultUnits.Clear();
        }

        /// <summary>
        /// Searches every unit system and returns the key of the first unit that Equals the
        /// argument; None when no registered unit matches.
        /// </summary>
        public QuantityName GetQuantityName(PhysicalUnit physicalUnit)
        {
            foreach (var unitSystemName in _unitSystemTable.Keys)
            {
                var quantities = _unitSystemTable[unitSystemName];
                foreach(var key in quantities.Keys)
                {
                    var currentQuantity = quantities[key];
                    if(currentQuantity.Equals(physicalUnit))
                    {
                        return key.QuantityName;
                    }
                }
            }

            return QuantityName.None;
        }

        /// <summary>
        /// Registers in the default system and then records baseUnit as that quantity's default
        /// unit, which raises DefaultUnitChanged; with a null or empty baseUnit no default is set.
        /// </summary>
        public void Add(PhysicalUnit unit, string? baseUnit = null)
        {
            Add(DefaultUnitSystem, unit, null);
            if(!string.IsNullOrEmpty(baseUnit))
            {
                var info = new QuantityInfo(unit.QuantityName, unit.CustomQuantityName, baseUnit);
                SetDefaultUnit(info);
            }
        }

        public void Add(string unitSystemName, PhysicalUnit unit, string? defaultUnit = null)
        {
            if(!_unitSystemTable.ContainsKey(unitSystemName))
            {
                var quantities = new Dictionary<QuantityKey, PhysicalUnit>();
                _unitSystemTable.Add(unitSystemName, quantities);
            }

            var key = new QuantityKey(unit.QuantityName, unit.CustomQuantityName);
            // Registering a second unit with the same quantity key goes to the same dictionary
            // slot instead of adding a second entry.
            _unitSystemTable[unitSystemName].CreateOrUpdate(key, unit);

            if (!string.IsNullOrEmpty(defaultUnit))
            {
                var info = new QuantityInfo(unit.QuantityName, unit.CustomQuantityName, defaultUnit);
                SetDefaultUnit(info);
            }
        }

        /// <summary>
        /// Uses an empty custom name, so only a unit registered without a custom name matches.
        /// </summary>
        public PhysicalUnit? GetQuantity(QuantityName quantityName)
        {
            return GetQuantity(DefaultUnitSystem, quantityName, "");
        }

        public PhysicalUnit? GetQuantity(string customQuantityName)
        {
            // Custom quantities are looked up under QuantityName.Custom plus their text name.
            return GetQuantity(DefaultUnitSystem, QuantityName.Custom, customQuantityName);
        }

        public PhysicalUnit? GetQuantity(QuantityInfo info)
        {
            if (info != null)
            {
                return GetQuantity(DefaultUnitSystem, info.QuantityName, info.CustomQuantityName);
            }

            return null;
        }

        /// <summary>
        /// Returns the first unit in the default system that has a prefix whose dimension list
        /// matches position by position, so the same dimensions in a different order do not match.
        /// Each pair is compared with IsDimensionallyEquivalent, so units inside the dimensions are
        /// ignored. Returns null for a null array or when nothing matches.
        /// </summary>
        public PhysicalUnit? GetQuantity(Dimension[] dimensions)
        {
            if(dimensions != null)
            {
                if(_unitSystemTable.ContainsKey(DefaultUnitSystem))
                {
                    var currentQuantities = _unitSystemTable[DefaultUnitSystem];
                    foreach(var key in currentQuantities.Keys)
                    {
                        var value = currentQuantities[key];
                        PhysicalUnitPrefix? matchingPrefix = value.Prefixes.Find(item =>
                        {
                            if (item.Dimensions == null)
                                return false;
                            if (item.Dimensions.Length != dimensions.Length)
                                return false;

                            for(int idx = 0; idx < item.Dimensions.Length; idx++)
                            {
                                if (!item.Dimensions[idx].IsDimensionallyEquivalent(dimensions[idx]))
                                    return false;
                            }

                            return true;
                        });

                        if(matchingPrefix != null)
                        {
                            // A prefix only counts as a match when it has a symbol and a dimension
                            // list.
                            if((!string.IsNullOrEmpty(matchingPrefix.Value.Symbol)) && (matchingPrefix.Value.Dimensions != null))
                            {
                                return value;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when either the system or the quantity key is missing.
        /// </summary>
        public PhysicalUnit? GetQuantity(string unitSystemName, QuantityName quantityName, string customQuantityName)
        {
            if (_unitSystemTable.ContainsKey(unitSystemName))
            {
                var key = new QuantityKey(quantityName, customQuantityName);
                if(_unitSystemTable[unitSystemName].ContainsKey(key))
                {
                    return _unitSystemTable[unitSystemName][key];
                }
            }

            return null;
        }

        public IEnumerable<PhysicalUnit> GetQuantities()
        {
            return GetQuantities(DefaultUnitSystem);
        }

        /// <summary>
        /// Enumerates lazily, so the table is read while the caller iterates; an unknown system
        /// yields nothing.
        /// </summary>
        public IEnumerable<PhysicalUnit> GetQuantities(string unitSystemName)
        {
            if (_unitSystemTable.ContainsKey(unitSystemName))
            {
                foreach(var key in _unitSystemTable[unitSystemName].Keys)
                {
                    yield return _unitSystemTable[unitSystemName][key];
                }
            }
        }

        public event EventHandler<UnitEventArgs>? DefaultUnitChanged;

        public void SetDefaultUnit(QuantityInfo quantityInfo)
        {
            SetDefaultUnit(DefaultUnitSystem, quantityInfo);
        }

        /// <summary>
        /// Takes the name and custom name from quantityInfo for the key and stores its Unit as the
        /// default.
        /// </summary>
        public void SetDefaultUnit(string unitSystemName, QuantityInfo quantityInfo)
        {
            if(!_defaultUnits.ContainsKey(unitSystemName))
            {
                _defaultUnits.Add(unitSystemName, new Dictionary<QuantityKey, string>());
            }

            var quantityKey = new QuantityKey(quantityInfo);

            // oldInfo stays null when the quantity had no default yet, so handlers receive null as
            // the previous value on first assignment.
            QuantityInfo? oldInfo = null;
            if (_defaultUnits[unitSystemName].ContainsKey(quantityKey))
            {
                var oldUnit = _defaultUnits[unitSystemName][quantityKey];
                oldInfo = new QuantityInfo(quantityInfo.QuantityName, quantityInfo.CustomQuantityName, oldUnit);
            }

            _defaultUnits[unitSystemName].CreateOrUpdate(new QuantityKey(quantityInfo), quantityInfo.Unit);
            // The event fires on every call, even when the new unit equals the old one.
            DefaultUnitChanged?.Invoke(this, new UnitEventArgs(oldInfo, quantityInfo));
        }

        public string GetDefaultUnit(QuantityName quantityName)
        {
            // Looks up a non-custom quantity; the unit passed here plays no part in the key.
            return GetDefaultUnit(new QuantityInfo(quantityName, ""));
        }

        public string GetDefaultUnit(QuantityInfo quantityInfo)
        {
            return GetDefaultUnit(DefaultUnitSystem, quantityInfo);
        }

        /// <summary>
        /// Returns "" when the system or the quantity has no default unit.
        /// </summary>
        public string GetDefaultUnit(string unitSystemName, QuantityInfo quantityInfo)
        {
            string unit;
            var key = new QuantityKey(quantityInfo);
            if (_defaultUnits.ContainsKey(unitSystemName) &&
                _defaultUnits[unitSystemName].TryGetValue(key, out unit))
            {
                return unit;
            }

            return "";
        }

        public IEnumerable<QuantityInfo> GetDefaultUnits()
        {
            return GetDefaultUnits(DefaultUnitSystem);
        }

        /// <summary>
        /// Rebuilds a QuantityInfo from each key and its stored unit text.
        /// </summary>
        public IEnumerable<QuantityInfo> GetDefaultUnits(string unitSystemName)
        {
            if (_defaultUnits.ContainsKey(unitSystemName))
            {
                foreach (var key in _defaultUnits[unitSystemName].Keys)
                {
                    var unit = _defaultUnits[unitSystemName][key];
                    yield return new QuantityInfo(key.QuantityName, key.CustomQuantityName, unit);
                }
            }
        }

        public bool TryGetQuantityNameFromUnit(string unit, out QuantityInfo? quantityInfo)
        {
            return TryGetQuantityNameFromUnit(DefaultUnitSystem, unit, null, out quantityInfo);
        }

        public bool TryGetQuantityNameFromUnit(string unit, QuantityName[]? filter, out QuantityInfo? quantityInfo)
        {
            return TryGetQuantityNameFromUnit(DefaultUnitSystem, unit, filter, out quantityInfo);
        }

        /// <summary>
        /// A null or empty filter allows all quantities; otherwise only quantities whose name is
        /// listed are tried. The first pass looks for a prefix symbol equal to unit in every
        /// allowed quantity, case-sensitive and ordinal, before the second pass asks UnitParser; so
        /// an exact symbol in a later quantity wins over a parsed match in an earlier one.
        /// </summary>
        public bool TryGetQuantityNameFromUnit(string unitSystemName, string unit, QuantityName[]? filter, out QuantityInfo? quantityInfo)
        {
            quantityInfo = null;            
            HashSet<QuantityName> filterHashSet = new HashSet<QuantityName>(filter ?? Array.Empty<QuantityName>());
            foreach (var quantity in GetQuantities(unitSystemName))
            {
                if(filterHashSet.Count > 0 && !filterHashSet.Contains(quantity.QuantityName))
                {
                    continue;
                }

                foreach (var prefix in quantity.Prefixes)
                {
                    if (prefix.Symbol.Equals(unit))
                    {
                        var unitInfo = new QuantityInfo(quantity.QuantityName, quantity.CustomQuantityName, unit);
                        quantityInfo =  unitInfo;
                        return true;
                    }
                }
            }


            foreach (var quantity in GetQuantities(unitSystemName))
            {
                if (filterHashSet.Count > 0 && !filterHashSet.Contains(quantity.QuantityName))
                {
                    continue;
                }

                // Tries to parse the text as a unit of this quantity by converting a value of 1
                // into it; the parsed quantity's info is returned.
                if (UnitParser.TryParseV2(new Quantity(1, new QuantityInfo(quantity.QuantityName, quantity.CustomQuantityName, unit)), unit, out var convertedQty))
                {
                    quantityInfo = convertedQty.QuantityInfo;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries QuantityNameToTextFunc first, then a resource text per known name, and finally the
        /// enum member name for anything else.
        /// </summary>
        public string RenderQuantityNameAsHumanReadable(QuantityName quantityName)
        {
            if (QuantityNameToTextFunc != null)
            {
                var text = QuantityNameToTextFunc(quantityName);
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }

            switch (quantityName)
            {
                case QuantityName.None: return ResUtils.QuantityNameDimensionless;
                case QuantityName.Custom: return ResUtils.QuantityNameCustom;
                case QuantityName.ElectricPotential: return ResUtils.QuantityNameElectricPotential;
                case QuantityName.ElectricCurrent: return ResUtils.QuantityNameElectricCurrent;
                case QuantityName.Length: return ResUtils.QuantityNameLength;
                case QuantityName.Area: return ResUtils.QuantityNameArea;
                case QuantityName.Time: return ResUtils.QuantityNameTime;
                case QuantityName.Pressure: return ResUtils.QuantityNamePressure;
                case QuantityName.ElectricCharge: return ResUtils.QuantityNameElectricCharge;
                case QuantityName.Force: return ResUtils.QuantityNameForce;
                case QuantityName.Acceleration: return ResUtils.QuantityNameAcceleration;
                case QuantityName.Speed: return ResUtils.QuantityNameSpeed;
                case QuantityName.Temperature: return ResUtils.QuantityNameTemperature;
                case QuantityName.Mass: return ResUtils.QuantityNameMass;
                case QuantityName.Energy: return ResUtils.QuantityNameEnergy;
                case QuantityName.Ratio: return ResUtils.QuantityNameRatio;
                default:
                    return quantityName.ToString();
            }
        }

        /// <summary>
        /// Get the base unit for the specified quantity.
        /// Returns an empty string if the quantity name could not be found.
        /// </summary>
        public string GetBaseUnit(QuantityName quantityName)
        {
            // An unregistered name yields "" instead of null.
            var quantity = GetQuantity(quantityName);
            return quantity == null ? "" : quantity.BaseUnit;
        }
    }
}
