/*
 * Fills the shared PhysicalUnitManager singleton with a catalogue of measurement quantities, each
 * holding a set of unit symbols and a scale factor against that quantity's reference unit. Both
 * constructors pass a dictionary of per-quantity symbol filters to Initialize. Initialize clears
 * the manager and then registers the quantities one block at a time, each with the units that pass
 * its filter and a base-unit symbol. Quantities keyed by QuantityName appear only when the
 * dictionary has their key. The sensitivity, velocity-gradient, strain and rate-of-fire quantities
 * that follow are keyed by strings and are registered on every construction. AddQuantityDefinition
 * appends one more quantity to the same manager afterwards.
 */
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.Utils.Units
{
    /// <summary>
    /// Keeps no state of its own. All of its effect lands in PhysicalUnitManager.Instance, so
    /// creating a second instance rebuilds the contents of that one shared manager.
    /// </summary>
    public class DefaultQuantityCreator
    {
        /// <summary>
        /// String names for the quantities that have no QuantityName key here. Each one is passed
        /// to the PhysicalUnit constructor where the built-in blocks pass a QuantityName value, and
        /// Strain is also referenced by name inside the BridgeStrainSensitivity dimension.
        /// </summary>
        public const string VoltageVoltageSensitivity = "VoltageVoltageSensitivity";
        public const string VoltageCurrentSensitivity = "VoltageCurrentSensitivity";
        public const string VoltagePressureSensitivity = "VoltagePressureSensitivity";
        public const string ChargePressureSensitivity = "ChargePressureSensitivity";
        public const string BridgePressureSensitivity = "BridgePressureSensitivity";
        public const string VoltageAccelerationSensitivity = "VoltageAccelerationSensitivity";
        public const string ChargeAccelerationSensitivity = "ChargeAccelerationSensitivity";
        public const string VoltageForceSensitivity = "VoltageForceSensitivity";
        public const string ChargeForceSensitivity = "ChargeForceSensitivity";
        public const string BridgeForceSensitivity = "BridgeForceSensitivity";
        public const string VoltageTemperatureSensitivity = "VoltageTemperatureSensitivity";
        public const string VelocityGradient = "VelocityGradient";
        public const string Strain = "Strain";
        public const string BridgeStrainSensitivity = "BridgeStrainSensitivity";
        public const string VoltageTorqueSensitivity = "VoltageTorqueSensitivity";
        public const string ChargeTorqueSensitivity = "ChargeTorqueSensitivity";
        public const string BridgeTorqueSensitivity = "BridgeTorqueSensitivity";

        /// <summary>
        /// Selects every quantity with no narrowing, so each QuantityName-keyed block runs and
        /// keeps all of its listed units.
        /// </summary>
        public DefaultQuantityCreator()
        {
            // An empty set means "keep everything" in every filter below, so a dictionary of empty
            // sets registers the full catalogue.
            var selectOnly = new Dictionary<QuantityName, HashSet<string>>();
            // Iterates the enum's values, so each value, QuantityName.None included, gets a key.
            // Blocks for values that have no code below add nothing.
            foreach(var x in System.Enum.GetValues(typeof(QuantityName))) selectOnly.Add((QuantityName)x, new HashSet<string>());
            Initialize(selectOnly);
        }

        /// <summary>
        /// Lets the caller pick which built-in quantities and units to register. A missing key
        /// skips that quantity entirely, an empty set keeps all its units, and a non-empty set
        /// keeps only the listed symbols plus that block's always-kept unit. A null dictionary
        /// fails at the first ContainsKey call, after the manager has already been cleared.
        /// </summary>
        public DefaultQuantityCreator(Dictionary<QuantityName, HashSet<string>> selectOnlyTheseQuantities)
        {
            Initialize(selectOnlyTheseQuantities);
        }

        /// <summary>
        /// Runs in a fixed order: clear, then the filtered QuantityName blocks, then the unfiltered
        /// string-named quantities, then RateOfFire. Several later quantities build dimensions from
        /// symbols such as "Pa", "N" or "N·m" that the earlier blocks define.
        /// </summary>
        private void Initialize(Dictionary<QuantityName, HashSet<string>> selectOnlyTheseQuantities)
        {
            // Clear runs before any Add, so the blocks below fill a manager that this method has
            // just cleared rather than extending whatever an earlier construction put there.
            PhysicalUnitManager.Instance.Clear();

            // Each block below follows the same pattern. It reads the quantity's filter set, runs
            // a LINQ query over a literal list of units, materialises the result with ToArray and
            // registers a PhysicalUnit under the QuantityName with a base-unit symbol.
            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.None))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.None];
                // The where clause keeps a unit when the filter is empty, when the filter names
                // its symbol, or when it is the block's fixed symbol. Here the only unit is also
                // the fixed one, so no filter can remove it.
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("", 1.0),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals(""))
                select p);
                // The second argument is the base unit. For this quantity and most others it is
                // the same symbol that the where clause always keeps.
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.None), "");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Frequency))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Frequency];
                // Factors are multiples of the reference unit: 1 kHz = 1e3 Hz. With the filter
                // {"MHz"}, kHz is dropped but Hz survives through the fixed-symbol test, giving
                // [Hz, MHz].
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("Hz", 1.0),
                    new PhysicalUnitPrefix("kHz", 1e3),
                    new PhysicalUnitPrefix("MHz", 1e6),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("Hz"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Frequency), "Hz");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Length))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Length];
                // Factors are in metres. With the filter {"mm"}, um, ft and in fail all three
                // tests, mm passes by name and m passes as the fixed symbol, so the registered
                // array is [mm, m], kept in list order.
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("um", 1e-6),
                    new PhysicalUnitPrefix("mm", 1e-3),
                    new PhysicalUnitPrefix("m", 1),
                    new PhysicalUnitPrefix("ft", 0.3048),
                    new PhysicalUnitPrefix("in", 0.0254),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("m"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Length), "m");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Area))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Area];
                // Each factor is the square of the matching length factor: 0.3048² = 0.09290304
                // for ft² and 0.0254² = 0.00064516 for in².
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("um²", 1e-12),
                    new PhysicalUnitPrefix("mm²", 1e-6),
                    new PhysicalUnitPrefix("m²", 1),
                    new PhysicalUnitPrefix("ft²", 0.09290304),
                    new PhysicalUnitPrefix("in²", 0.00064516),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("m²"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Area), "m²");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Time))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Time];
                // Spans 1e-18 s up to 3600 s. Minutes and hours are plain multiples (60 and 3600),
                // which lets the reciprocal RateOfFire units reuse these symbols.
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("as", 1e-18),
                    new PhysicalUnitPrefix("fs", 1e-15),
                    new PhysicalUnitPrefix("ps", 1e-12),
                    new PhysicalUnitPrefix("ns", 1e-9),
                    new PhysicalUnitPrefix("us", 1e-6),
                    new PhysicalUnitPrefix("ms", 1e-3),
                    new PhysicalUnitPrefix("s", 1),
                    new PhysicalUnitPrefix("min", 60),
                    new PhysicalUnitPrefix("h", 3600),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("s"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Time), "s");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Pressure))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Pressure];
                // Factors are in pascals: 1 bar = 1e5 Pa and 1 psi ≈ 6894.757 Pa. Pa is the unit
                // the where clause always keeps.
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("Pa", 1),
                    new PhysicalUnitPrefix("MPa", 1e6),
                    new PhysicalUnitPrefix("bar", 1e5),
                    new PhysicalUnitPrefix("psi", 6.894757293168e3),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("Pa"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Pressure), "bar");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.ElectricPotential))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.ElectricPotential];
                // Decimal scale from nano to mega around the volt. The same layout is used for
                // current, charge and force below, each keeping its own SI symbol.
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("nV", 1e-9),
                    new PhysicalUnitPrefix("uV", 1e-6),
                    new PhysicalUnitPrefix("mV", 1e-3),
                    new PhysicalUnitPrefix("V", 1),
                    new PhysicalUnitPrefix("kV", 1e3),
                    new PhysicalUnitPrefix("MV", 1e6),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("V"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.ElectricPotential), "V");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.ElectricCurrent))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.ElectricCurrent];
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("nA", 1e-9),
                    new PhysicalUnitPrefix("uA", 1e-6),
                    new PhysicalUnitPrefix("mA", 1e-3),
                    new PhysicalUnitPrefix("A", 1),
                    new PhysicalUnitPrefix("kA", 1e3),
                    new PhysicalUnitPrefix("MA", 1e6),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("A"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.ElectricCurrent), "A");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.ElectricCharge))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.ElectricCharge];
                // Charge stops at the coulomb itself and reaches down to pC (1e-12 C).
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("pC", 1e-12),
                    new PhysicalUnitPrefix("nC", 1e-9),
                    new PhysicalUnitPrefix("uC", 1e-6),
                    new PhysicalUnitPrefix("mC", 1e-3),
                    new PhysicalUnitPrefix("C", 1),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("C"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.ElectricCharge), "C");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Force))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Force];
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("uN", 1e-6),
                    new PhysicalUnitPrefix("mN", 1e-3),
                    new PhysicalUnitPrefix("N", 1),
                    new PhysicalUnitPrefix("kN", 1e3),
                    new PhysicalUnitPrefix("MN", 1e6),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("N"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Force), "N");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Speed))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Speed];
                // Derived units are built with PhysicalUnitPrefix.From, listing their component
                // dimensions with exponents. Here that is length to the power 1 and time to the
                // power -1, and 1 ft/s = 0.3048 m/s carries only the length factor because both
                // use seconds.
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    PhysicalUnitPrefix.From("m/s", 1, new Dimension("m", QuantityName.Length, 1), new Dimension("s", QuantityName.Time, -1)),
                    PhysicalUnitPrefix.From("ft/s", 0.3048, new Dimension("ft", QuantityName.Length, 1), new Dimension("s", QuantityName.Time, -1)),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("m/s"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Speed), "m/s");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Temperature))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Temperature];
                // The °C entry passes a third argument, 273.15, beside its scale of 1. That number
                // is the kelvin value of 0 °C, and it is the only unit in this file built with
                // such an offset.
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("K", 1),
                    new PhysicalUnitPrefix("°C", 1, 273.15),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("K"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Temperature), "°C");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Mass))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Mass];
                // Factors are in kilograms: 1 g = 1e-3 kg, 1 lb = 0.45359237 kg, 1 gr =
                // 6.479891e-5 kg. The symbol "g" is also used in the Acceleration block as a
                // separate unit of a different quantity.
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("kg", 1.0),
                    new PhysicalUnitPrefix("g", 1e-3),
                    new PhysicalUnitPrefix("lb", 0.45359237),
                    new PhysicalUnitPrefix("gr", 6.479891e-5),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("kg"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Mass), "kg");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Energy))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Energy];
                // Factors are in joules. One foot-pound is about 1.3558 J.
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("J", 1),
                    new PhysicalUnitPrefix("kJ", 1e3),
                    new PhysicalUnitPrefix("MJ", 1e6),
                    new PhysicalUnitPrefix("ft·lb", 1.3558179483),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("J"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Energy), "J");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Acceleration))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Acceleration];
                // The time dimension is written with the symbol "s²" and exponent -1. The "g" unit
                // is described by a single Acceleration dimension scaled by 9.80665, standard
                // gravity in m/s², instead of by length and time.
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    PhysicalUnitPrefix.From("m/s²", 1, new Dimension("m", QuantityName.Length, 1), new Dimension("s²", QuantityName.Time, -1)),
                    PhysicalUnitPrefix.From("ft/s²", 0.3048, new Dimension("ft", QuantityName.Length, 1), new Dimension("s²", QuantityName.Time, -1)),
                    PhysicalUnitPrefix.From("g", 9.80665, new Dimension("g", QuantityName.Acceleration, 1)),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("m/s²"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Acceleration), "m/s²");
            }

            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Ratio))
            {
                var filter = selectOnlyTheseQuantities[QuantityName.Ratio];
                // Factors are in percent: 1 ‰ = 0.1 % and 1 ppm = 0.0001 %. The reference unit
                // here is % rather than a plain fraction.
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    new PhysicalUnitPrefix("%", 1),
                    new PhysicalUnitPrefix("‰", 0.1),
                    new PhysicalUnitPrefix("ppm", 0.0001),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("%"))
                select p);
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Ratio), "%");
            }

            //
            // Custom Quantities
            //
            if (selectOnlyTheseQuantities.ContainsKey(QuantityName.Torque))
            {
                // Torque is built from force and length dimensions, with 1 kN·m = 1e3 N·m. Unlike
                // the earlier QuantityName blocks, the PhysicalUnit itself also receives these
                // dimensions.
                var filter = selectOnlyTheseQuantities[QuantityName.Torque];
                var quantityPrefixes = (from p in new List<PhysicalUnitPrefix>
                {
                    PhysicalUnitPrefix.From("N·m", 1, new Dimension("N", QuantityName.Force, 1), new Dimension("m", QuantityName.Length, 1)),
                    PhysicalUnitPrefix.From("kN·m", 1e3, new Dimension("kN", QuantityName.Force, 1), new Dimension("m", QuantityName.Length, 1)),
                }
                where (filter.Count == 0 || filter.Contains(p.Symbol) || p.Symbol.Equals("N·m"))
                select p);
                // The quantity-level dimensions repeat those of the N·m unit, so the quantity is
                // described by its reference unit's composition.
                PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), QuantityName.Torque, new Dimension("N", QuantityName.Force, 1), new Dimension("m", QuantityName.Length, 1)), "N·m");
            }

            // From here on, quantities are registered unconditionally and ignore the selection
            // dictionary. They are added even when the quantities their dimensions name, such as
            // Pressure or Torque, were left out of the selection. Each one passes a string name,
            // its quantity dimensions and a named base unit.
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("V/Pa", 1, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("Pa", QuantityName.Pressure, -1)),
            }, VoltagePressureSensitivity, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("Pa", QuantityName.Pressure, -1)), baseUnit: "V/bar");
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("C/Pa", 1, new Dimension("C", QuantityName.ElectricCharge, 1), new Dimension("Pa", QuantityName.Pressure, -1)),
            }, ChargePressureSensitivity, new Dimension("C", QuantityName.ElectricCharge, 1), new Dimension("Pa", QuantityName.Pressure, -1)), baseUnit: "C/bar");
            // The bridge sensitivities carry both V^1 and V^-1 dimensions, written out separately
            // rather than cancelled. This keeps the volt-per-volt ratio visible in the unit.
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("V/V/bar", 1, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("V", QuantityName.ElectricPotential, -1), new Dimension("bar", QuantityName.Pressure, -1)),
            }, BridgePressureSensitivity, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("V", QuantityName.ElectricPotential, -1), new Dimension("bar", QuantityName.Pressure, -1)), baseUnit: "V/V/bar");

            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("V/m/s²", 1, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("m/s²", QuantityName.Acceleration, -1)),
            }, VoltageAccelerationSensitivity, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("m/s²", QuantityName.Acceleration, -1)), baseUnit: "V/m/s²");
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("C/m/s²", 1, new Dimension("C", QuantityName.ElectricCharge, 1), new Dimension("m/s²", QuantityName.Acceleration, -1)),
            }, ChargeAccelerationSensitivity, new Dimension("C", QuantityName.ElectricCharge, 1), new Dimension("m/s²", QuantityName.Acceleration, -1)), baseUnit: "C/m/s²");

            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("V/N", 1, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("N", QuantityName.Force, -1)),
            }, VoltageForceSensitivity, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("N", QuantityName.Force, -1)), baseUnit: "V/N");
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("C/N", 1, new Dimension("C", QuantityName.ElectricCharge, 1), new Dimension("N", QuantityName.Force, -1)),
            }, ChargeForceSensitivity, new Dimension("C", QuantityName.ElectricCharge, 1), new Dimension("N", QuantityName.Force, -1)), baseUnit: "C/N");
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("V/V/N", 1, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("V", QuantityName.ElectricPotential, -1), new Dimension("N", QuantityName.Force, -1)),
            }, BridgeForceSensitivity, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("V", QuantityName.ElectricPotential, -1), new Dimension("N", QuantityName.Force, -1)), baseUnit: "V/V/N");

            // The unit's dimension names the Temperature quantity through the °C symbol, while the
            // quantity-level dimension uses K.
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("V/°C", 1, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("°C", QuantityName.Temperature, -1)),
            }, VoltageTemperatureSensitivity, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("K", QuantityName.Temperature, -1)), baseUnit: "V/°C");

            // Both units use factor 1.0 because feet cancel: (ft/s)/ft and (m/s)/m are the same
            // per-second rate. The ft/s/ft unit is listed first, but m/s/m is named as the base.
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("ft/s/ft", 1.0, new Dimension("ft/s", QuantityName.Speed, 1), new Dimension("ft", QuantityName.Length, -1)),
                PhysicalUnitPrefix.From("m/s/m", 1.0, new Dimension("m/s", QuantityName.Speed, 1), new Dimension("m", QuantityName.Length, -1)),
            }, VelocityGradient, new Dimension("m/s", QuantityName.Speed, 1), new Dimension("m", QuantityName.Length, -1)), baseUnit: "m/s/m");

            // A length ratio whose factors are relative to m/m: 1 um/m = 1e-6 and 1 mm/m = 1e-3.
            // The named base unit is um/m rather than the factor-1 entry.
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("um/m", 1e-6, new Dimension("um", QuantityName.Length, 1), new Dimension("m", QuantityName.Length, -1)),
                PhysicalUnitPrefix.From("mm/m", 1e-3, new Dimension("mm", QuantityName.Length, 1), new Dimension("m", QuantityName.Length, -1)),
                PhysicalUnitPrefix.From("m/m", 1.0, new Dimension("m", QuantityName.Length, 1), new Dimension("m", QuantityName.Length, -1)),
            }, Strain, new Dimension("m", QuantityName.Length, 1), new Dimension("m", QuantityName.Length, -1)), baseUnit: "um/m");

            // The strain dimension is built from a QuantityInfo that names the Strain quantity and
            // its m/m symbol, rather than from a QuantityName value. Strain is registered just
            // above this call.
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("V/V/m/m", 1, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("V", QuantityName.ElectricPotential, -1), new Dimension(new QuantityInfo(Strain, "m/m"), -1)),
            }, BridgeStrainSensitivity, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("V", QuantityName.ElectricPotential, -1), new Dimension(new QuantityInfo(Strain, "m/m"), -1)), baseUnit: "mV/V/um/m");

            // These single-unit quantities list one unit with factor 1 whose symbol is also the
            // base unit.
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("V/V", 1, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("V", QuantityName.ElectricPotential, -1)),
            }, VoltageVoltageSensitivity, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("V", QuantityName.ElectricPotential, -1)), baseUnit: "V/V");

            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("V/A", 1, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("A", QuantityName.ElectricCurrent, -1)),
            }, VoltageCurrentSensitivity, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("A", QuantityName.ElectricCurrent, -1)), baseUnit: "V/A");

            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("V/N·m", 1, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("N·m", QuantityName.Torque, -1)),
            }, VoltageTorqueSensitivity, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("N·m", QuantityName.Torque, -1)), baseUnit: "V/N·m");
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("C/N·m", 1, new Dimension("C", QuantityName.ElectricCharge, 1), new Dimension("N·m", QuantityName.Torque, -1)),
            }, ChargeTorqueSensitivity, new Dimension("C", QuantityName.ElectricCharge, 1), new Dimension("N·m", QuantityName.Torque, -1)), baseUnit: "C/N·m");
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(new[]
            {
                PhysicalUnitPrefix.From("V/V/N·m", 1, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("V", QuantityName.ElectricPotential, -1), new Dimension("N·m", QuantityName.Torque, -1)),
            }, BridgeTorqueSensitivity, new Dimension("V", QuantityName.ElectricPotential, 1), new Dimension("V", QuantityName.ElectricPotential, -1), new Dimension("N·m", QuantityName.Torque, -1)), baseUnit: "V/V/N·m");

            // RateOfFire is a reciprocal-time quantity, time to the power -1, registered under a
            // local string name rather than one of the public constants.
            var rateOfFireName = "RateOfFire";
            // This same array instance serves both as the 1/s unit's dimensions and as the
            // quantity's dimensions in the Add call below.
            var rateOfFireDims = new[]
            {
                new Dimension("s", QuantityName.Time, -1),
            };
            // Factors are per second: 1/ms = 1000/s, 1/min = 1/60 ≈ 0.016667/s and 1/h = 1/3600 ≈
            // 2.7778e-4/s. Each of these uses a time symbol from the Time block with exponent -1.
            var quantityPrefixesRateOfFire = new List<PhysicalUnitPrefix>
            {
                PhysicalUnitPrefix.From("1/ms", 1000, new Dimension("ms", QuantityName.Time, -1)),
                PhysicalUnitPrefix.From("1/s", 1.0, rateOfFireDims),
                PhysicalUnitPrefix.From("1/min", 0.016666666666666666, new Dimension("min", QuantityName.Time, -1)),
                PhysicalUnitPrefix.From("1/h", 2.777777777777777955E-04, new Dimension("h", QuantityName.Time,-1))
            };

            // Registered last and unconditionally, with base unit 1/s, the entry that has factor
            // 1.0.
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixesRateOfFire.ToArray(), rateOfFireName, rateOfFireDims), baseUnit: "1/s");
        }

        /// <summary>
        /// Appends one caller-defined quantity, keyed by a string name, to the shared manager, with
        /// no filtering and no check against existing names. Any later construction of this class
        /// calls Clear on the same manager first, so it should be called after construction.
        /// </summary>
        public void AddQuantityDefinition(List<PhysicalUnitPrefix> quantityPrefixes, string customQuantityName, Dimension[] dimensions, string baseUnit)
        {
            // The list is copied into an array with ToArray. Entries added to the caller's list
            // afterwards do not reach the registered unit.
            PhysicalUnitManager.Instance.Add(new PhysicalUnit(quantityPrefixes.ToArray(), customQuantityName, dimensions), baseUnit);
        }
    }
}
