/*
 * Describes physical units as integer powers of five base dimensions (length, force, temperature,
 * angle, time) and keeps a static catalogue of the available base units. Units.Initialize fills
 * the unit tables, the superscript strings and the predefined combined units, and must run before
 * anything reads them. A CombinedUnit holds only exponents and becomes a concrete unit when paired
 * with a ModelUnitsC, whose base units supply the scale factor and the display text.
 */
using System;
using System.Collections.Generic;

namespace LiniaModel {
    /// <summary>
    /// A dimension signature where each exponent says how often that base unit appears and negative
    /// values put it in the denominator, so stress is force¹·length⁻².
    /// </summary>
    public class CombinedUnit {
        private string _Name;
        private int _LengthExp;
        private int _ForceExp;
        private int _TempExp;
        private int _AngleExp;
        private int _TimeExp;

        /// <summary>
        /// Name starts as "Generic" and is changed through the Name property.
        /// </summary>
        public CombinedUnit(int lengthExp, int forceExp, int tempExp, int angleExp, int timeExp) {
            _Name = "Generic";
            _LengthExp =  lengthExp; _ForceExp = forceExp; _TempExp = tempExp; 
            _AngleExp = angleExp; _TimeExp = timeExp;

        }
        public string Name { get { return _Name; } set { _Name = value; } }
        public int LengthExp { get { return _LengthExp; } set { _LengthExp = value; } }
        public int ForceExp { get { return _ForceExp; } set { _ForceExp = value; } }
        public int TempExp { get { return _TempExp; } set { _TempExp = value; } }
        public int AngleExp { get { return _AngleExp; } set { _AngleExp = value; } }
        public int TimeExp { get { return _TimeExp; } set { _TimeExp = value; } }
        /// <summary>
        /// Multiplies each base unit's factor raised to its exponent. The metre, kilogram-force,
        /// Celsius degree, degree of angle and second all have factor 1, so the result converts a
        /// value in those reference units into BasicUnits. For stress in kN and m: 0.00980665¹ ×
        /// 1⁻² = 0.00980665. The product is computed in double and narrowed to float.
        /// </summary>
        public float ConversionFactor(ModelUnitsC BasicUnits) {
            return (float)(Math.Pow((float)BasicUnits.LengthUnit.ConversionFactor, (float)LengthExp) *
            Math.Pow((float)BasicUnits.ForceUnit.ConversionFactor, (float)ForceExp) *
            Math.Pow((float)BasicUnits.TempUnit.ConversionFactor, (float)TempExp) *
            Math.Pow((float)BasicUnits.AngleUnit.ConversionFactor, (float)AngleExp) *
            Math.Pow((float)BasicUnits.TimeUnit.ConversionFactor, (float)TimeExp));
        }
        /// <summary>
        /// Uses the To/From factor ratio per dimension, so the reference units cancel out. Area
        /// from m to mm gives (1000/1)² = 1,000,000, and a moment from kN·m to N·m gives
        /// (9.80665/0.00980665)¹ × 1¹ = 1000. Temperature ratios carry no offset, so °C to °F
        /// contributes only 1.8 per power.
        /// </summary>
        public float ConversionFactor(ModelUnitsC FromUnits, ModelUnitsC ToUnitsC) {
            return (float)(
                    Math.Pow((float)(ToUnitsC.LengthUnit.ConversionFactor / FromUnits.LengthUnit.ConversionFactor), (float)LengthExp) *
                    Math.Pow((float)(ToUnitsC.ForceUnit.ConversionFactor / FromUnits.ForceUnit.ConversionFactor), (float)ForceExp) *
                    Math.Pow((float)(ToUnitsC.TempUnit.ConversionFactor / FromUnits.TempUnit.ConversionFactor), (float)TempExp) *
                    Math.Pow((float)(ToUnitsC.AngleUnit.ConversionFactor / FromUnits.AngleUnit.ConversionFactor), (float)AngleExp) *
                    Math.Pow(((float)ToUnitsC.TimeUnit.ConversionFactor / (float)FromUnits.TimeUnit.ConversionFactor), (float)TimeExp));
        }
        /// <summary>
        /// Builds a label such as "kN/m²" from the base units' short names. Positive exponents go
        /// to the numerator and negative ones to the denominator, each in the fixed order force,
        /// length, angle, temperature, time, with "-" between factors. A moment gives "kN-m",
        /// rotational stiffness "kN-m/deg", thermal strain "1/°C", and all-zero exponents give an
        /// empty string.
        /// </summary>
        public string ShortName(ModelUnitsC BasicUnits) {
            string numer = "";
            string denom = "";
            // Exponent magnitudes index PowChars, which has five entries, so only powers up to 4
            // can be shown.
            if (ForceExp > 0) { numer += BasicUnits.ForceUnit.ShortName + Units.PowChars[ForceExp] + "-"; }
            if (LengthExp > 0) { numer += BasicUnits.LengthUnit.ShortName + Units.PowChars[LengthExp] + "-"; }
            if (AngleExp > 0) { numer += BasicUnits.AngleUnit.ShortName + Units.PowChars[AngleExp] + "-"; }
            if (TempExp > 0) { numer += BasicUnits.TempUnit.ShortName + Units.PowChars[TempExp] + "-"; }
            if (TimeExp > 0) { numer += BasicUnits.TimeUnit.ShortName + Units.PowChars[TimeExp] + "-"; }
            if (ForceExp < 0) { denom += BasicUnits.ForceUnit.ShortName + Units.PowChars[-ForceExp] + "-"; }
            if (LengthExp < 0) { denom += BasicUnits.LengthUnit.ShortName + Units.PowChars[-LengthExp] + "-"; }
            if (AngleExp < 0) { denom += BasicUnits.AngleUnit.ShortName + Units.PowChars[-AngleExp] + "-"; }
            if (TempExp < 0) { denom += BasicUnits.TempUnit.ShortName + Units.PowChars[-TempExp] + "-"; }
            if (TimeExp < 0) { denom += BasicUnits.TimeUnit.ShortName + Units.PowChars[-TimeExp] + "-"; }
            // A pure reciprocal needs a leading "1" so it reads "1/°C" rather than "/°C";
            // otherwise the trailing "-" left by the appends above is dropped.
            if (numer == "" && denom != "") {
                numer = "1";
            } else if (numer != "") {
                numer = numer.Remove(numer.Length - 1);
            }
            // Removes the trailing "-" here as well, and adds the slash only when there is
            // something to divide by.
            if (denom != "") {
                denom = "/" + denom.Remove(denom.Length - 1);
            }
            return numer + denom;
        }
    }
    /// <summary>
    /// Static catalogue of base units per dimension, keyed by short name, plus predefined combined
    /// units for common derived quantities; the tables and combined units stay null until
    /// Initialize runs.
    /// </summary>
    public class Units {
        static private Dictionary<string, BasicUnit> _LengthUnits;
        static private Dictionary<string, BasicUnit> _ForceUnits;
        static private Dictionary<string, BasicUnit> _TempUnits;
        static private Dictionary<string, BasicUnit> _AngleUnits;
        static private Dictionary<string, BasicUnit> _TimeUnits;

        /// <summary>
        /// Superscript suffixes indexed by exponent magnitude, read by CombinedUnit.ShortName.
        /// </summary>
        public static String[] PowChars = new string[5];

        static CombinedUnit _AreaUnit;
        static CombinedUnit _InertiaUnit;
        static CombinedUnit _StressUnit;
        static CombinedUnit _DensityUnit;
        static CombinedUnit _ThermalStrainUnit;
        static CombinedUnit _MomentUnit;
        static CombinedUnit _DistributedForceUnit;
        static CombinedUnit _RotationalStiffness;
        /// <summary>
        /// Each call builds new tables and combined units, replacing anything assigned through the
        /// property setters.
        /// </summary>
        public static void Initialize() {

            // Factors are relative to the metre, which has factor 1, so mm = 1000 means 1000 mm
            // per metre.
            _LengthUnits = new Dictionary<string, BasicUnit>() {
                    {"mm", new BasicUnit("mm", "millimetres", 1000)},
                    {"cm", new BasicUnit("cm", "centimetrers", 100)},
                    {"m", new BasicUnit("m", "metres", 1)},
                    {"ft", new BasicUnit("ft", "feet", 3.28083f)},
                    {"in", new BasicUnit("in", "inches", (float)39.36996)}
            };
            // Force factors are relative to the kilogram-force: 1 kgf = 9.80665 N = 0.00980665 kN.
            _ForceUnits = new Dictionary<string, BasicUnit>() {
                {"Tf", new BasicUnit("Tf", "force tons", 0.001f)},
                {"kgf", new BasicUnit("kgf", "force kilograms", 1) },
                {"mN", new BasicUnit("mN", "meganewtons", 0.000009806650f)},
                {"kN", new BasicUnit("kN", "kilonewtons", 0.00980665f)},
                {"N", new BasicUnit("N", "newtons", 9.80665f)},
                {"Kipf", new BasicUnit("Kipf", "kilopounds", 0.002204623f)},
                {"lbf", new BasicUnit("lbf", "pounds", 2.204623f)},
            };
            // Only a scale is stored, so Celsius and Kelvin share factor 1, Fahrenheit is 1.8 per
            // degree, and no offset is kept.
            _TempUnits = new Dictionary<string, BasicUnit>() {
                {"°C", new BasicUnit("°C", "Celsius degrees", 1.0f)},
                {"°K", new BasicUnit("°K", "Kelvin degrees", 1.0f)},
                {"°F", new BasicUnit("°F", "Fahrenheit degrees", 1.8f)},
            };
            // Angles are relative to the degree: 1° = 0.01745329 rad = 1.1111112 grad.
            _AngleUnits = new Dictionary<string, BasicUnit>() { 
                {"rad", new BasicUnit("rad", "radians", 0.01745329f)},
                {"deg", new BasicUnit("deg", "degrees", 1.0f)},
                {"grad", new BasicUnit("grad", "grads", 1.1111112f)},
            };
            _TimeUnits = new Dictionary<string, BasicUnit> {
                {"sec", new BasicUnit("sec", "second", 1.0f)}
            };
            // Indices 0 and 1 both map to no suffix, so a first power prints just the unit name.
            PowChars[0] = "";
            PowChars[1] = "";
            PowChars[2] = "²";
            PowChars[3] = "³";
            PowChars[4] = "⁴";
            // Arguments follow the constructor order length, force, temperature, angle, time, so
            // (-2, 1, 0, 0, 0) is force per area.
            _AreaUnit = new CombinedUnit(2, 0, 0, 0, 0);
            _InertiaUnit = new CombinedUnit(4, 0, 0, 0, 0);
            _StressUnit = new CombinedUnit(-2, 1, 0, 0, 0);
            _DensityUnit = new CombinedUnit(-3, 1, 0, 0, 0);
            _ThermalStrainUnit = new CombinedUnit(0, 0, -1, 0, 0);
            _MomentUnit = new CombinedUnit(1, 1, 0, 0, 0);
            _DistributedForceUnit = new CombinedUnit(-1, 1, 0, 0, 0);
            _RotationalStiffness = new CombinedUnit(1, 1, 0, -1, 0);
        }

        public static Dictionary<string, BasicUnit> LengthUnits {
            get { return _LengthUnits; }
            set { _LengthUnits = value; }
        }
        public static Dictionary<string, BasicUnit> ForceUnits {
            get { return _ForceUnits; }
            set { _ForceUnits = value; }
        }
        public static Dictionary<string, BasicUnit> TempUnits {
            get { return _TempUnits; }
            set { _TempUnits = value; }
        }
        public static Dictionary<string, BasicUnit> AngleUnits {
            get { return _AngleUnits; }
            set { _AngleUnits = value; }
        }
        public static Dictionary<string, BasicUnit> TimeUnits {
            get { return _TimeUnits; }
            set { _TimeUnits = value; }
        }
        public static CombinedUnit AreaUnit {
            get { return _AreaUnit; }
            set { _AreaUnit = value; }
        }
        public static CombinedUnit InertiaUnit {
            get { return _InertiaUnit; }
            set { _InertiaUnit = value; }
        }
        public static CombinedUnit StressUnit {
            get { return _StressUnit; }
            set { _StressUnit = value; }
        }
        public static CombinedUnit DensityUnit {
            get { return _DensityUnit; }
            set { _DensityUnit = value; }
        }
        public static CombinedUnit ThermalStrainUnit {
            get { return _ThermalStrainUnit; }
            set { _ThermalStrainUnit = value; }
        }
        public static CombinedUnit MomentUnit {
            get { return _MomentUnit; }
            set { _MomentUnit = value; }
        }
        public static CombinedUnit DistributedForceUnit {
            get { return _DistributedForceUnit; }
            set { _DistributedForceUnit = value; }
        }
        public static CombinedUnit RotationalStiffness {
            get { return _RotationalStiffness; }
            set { _RotationalStiffness = value; }
        }
        /// <summary>
        /// Searches the tables in the order length, force, temperature, angle, time, and the first
        /// match wins. An unknown name returns BasicUnitKind.None rather than throwing.
        /// </summary>
        public static BasicUnitKind KindOf(string shortName) {
            if (LengthUnits.ContainsKey(shortName)) {
                return BasicUnitKind.Length;
            } else if (ForceUnits.ContainsKey(shortName)) {
                return BasicUnitKind.Force;
            } else if (TempUnits.ContainsKey(shortName)) {
                return BasicUnitKind.Temp;
            } else if (AngleUnits.ContainsKey(shortName)) {
                return BasicUnitKind.Angle;
            } else if (TimeUnits.ContainsKey(shortName)) {
                return BasicUnitKind.Time;
            } else {
                return BasicUnitKind.None;
            }
        }
        /// <summary>
        /// Uses the same search order as KindOf and returns the stored BasicUnit instance itself,
        /// or null for an unknown name.
        /// </summary>
        public static BasicUnit Unit(string shortName) {
            if (LengthUnits.ContainsKey(shortName)) {
                return LengthUnits[shortName];
            } else if (ForceUnits.ContainsKey(shortName)) {
                return ForceUnits[shortName];
            } else if (TempUnits.ContainsKey(shortName)) {
                return TempUnits[shortName];
            } else if (AngleUnits.ContainsKey(shortName)) {
                return AngleUnits[shortName];
            } else if (TimeUnits.ContainsKey(shortName)) {
                return TimeUnits[shortName];
            } else {
                return null;
            }
        }

    }
}
