/*
 * Holds one unit of measure: its short and long names and its conversion factor. It works out the
 * multiplier to another unit of the same kind, finding that unit through Units by its short name.
 */
using System;

namespace LiniaModel
{
    [Serializable]
    public class BasicUnit
    {
        private String _ShortName;
        private String _LongName;
        private float _ConversionFactor;

        public BasicUnit(String shortName, String longName, float conversionFactor)
        {
            _ShortName = shortName;
            _LongName = longName;
            _ConversionFactor = conversionFactor;
        }

        public String ShortName { get { return _ShortName; } set { _ShortName = value; } }
        public String LongName { get { return _LongName; } set { _LongName = value; } }
        public float ConversionFactor { get { return _ConversionFactor; } set { _ConversionFactor = value; } }
        /// <summary>
        /// Kind is looked up from ShortName on every read, so changing ShortName can change which
        /// units FactorTo accepts.
        /// </summary>
        internal BasicUnitKind Kind { get { return Units.KindOf(this.ShortName); } }

        public override string ToString() { return this.LongName; }

        /// <summary>
        /// Returns the target's factor divided by this unit's factor; for example, this factor 1
        /// and target factor 1000 give 1000. It returns -1 when the two kinds differ.
        /// </summary>
        public float FactorTo(string TargetShortName)
        {
            BasicUnit TargetUnit = Units.Unit(TargetShortName);
            if (this.Kind == TargetUnit.Kind)
                return TargetUnit.ConversionFactor / this.ConversionFactor;
            return -1;
        }
    }
}
