/*
 * Holds a named set of nine float factors that describe one ready-made combination. An instance is
 * filled in one of three ways: from positional arguments, from the attributes of an XML element,
 * or by copying every value from another instance. All state sits in private fields behind plain
 * get/set properties, so nothing checks a name or a factor after construction.
 */
using System.Xml.Linq;

namespace LiniaModel
{
    /// <summary>
    /// Serializable marks every private field, the name included, for runtime serialization exactly
    /// as stored.
    /// </summary>
    [System.Serializable()]
    public class ReadymadeCombination
    {
        /// <summary>
        /// Each backing field starts at its default, null for the name and 0 for the factors, until
        /// a constructor or setter assigns it.
        /// </summary>
        private string _Name;
        private float _GenericFactor;
        private float _DeadFactor;
        private float _LiveFactor;
        private float _WindFactor;
        private float _SeismFactor;
        private float _EarthPressureFactor;
        private float _LiquidPressureFactor;
        private float _SettlementFactor;
        private float _TemperatureFactor;

        /// <summary>
        /// Arguments are positional and all floats, so a swapped pair still compiles and silently
        /// puts a value into the wrong factor.
        /// </summary>
        public ReadymadeCombination(string aName, float aGenericFactor, float aDeadFactor, float aLiveFactor, float aWindFactor, float aSeismFactor, float aEarthPressureFactor, float aLiquidPressureFactor, float aSettlementFactor, float aTemperatureFactor)
        {
            Name = aName;
            GenericFactor = aGenericFactor;
            DeadFactor = aDeadFactor;
            LiveFactor = aLiveFactor;
            WindFactor = aWindFactor;
            SeismFactor = aSeismFactor;
            EarthPressureFactor = aEarthPressureFactor;
            LiquidPressureFactor = aLiquidPressureFactor;
            SettlementFactor = aSettlementFactor;
            TemperatureFactor = aTemperatureFactor;
        }

        /// <summary>
        /// Factor attributes are optional, and a missing one leaves its factor at the float default
        /// 0. For example, an element with only name and deadfactor yields DeadFactor from that
        /// attribute and all eight other factors 0.
        /// </summary>
        public ReadymadeCombination(XElement XCombination)
        {
            // The name attribute is required; if it is absent, Attribute returns null and reading
            // Value throws NullReferenceException.
            Name = XCombination.Attribute("name").Value;
            if (XCombination.Attribute("genericfactor") != null)
                GenericFactor = XmlNumber.Parse(XCombination.Attribute("genericfactor").Value);
            if (XCombination.Attribute("deadfactor") != null)
                DeadFactor = XmlNumber.Parse(XCombination.Attribute("deadfactor").Value);
            if (XCombination.Attribute("livefactor") != null)
                LiveFactor = XmlNumber.Parse(XCombination.Attribute("livefactor").Value);
            if (XCombination.Attribute("windfactor") != null)
                WindFactor = XmlNumber.Parse(XCombination.Attribute("windfactor").Value);
            if (XCombination.Attribute("seismfactor") != null)
                SeismFactor = XmlNumber.Parse(XCombination.Attribute("seismfactor").Value);
            // Attribute lookup is case-sensitive, so these two names must keep their capital P to
            // be found.
            if (XCombination.Attribute("earthPressurefactor") != null)
                EarthPressureFactor = XmlNumber.Parse(XCombination.Attribute("earthPressurefactor").Value);
            if (XCombination.Attribute("liquidPressurefactor") != null)
                LiquidPressureFactor = XmlNumber.Parse(XCombination.Attribute("liquidPressurefactor").Value);
            if (XCombination.Attribute("settlementfactor") != null)
                SettlementFactor = XmlNumber.Parse(XCombination.Attribute("settlementfactor").Value);
            if (XCombination.Attribute("temperaturefactor") != null)
                TemperatureFactor = XmlNumber.Parse(XCombination.Attribute("temperaturefactor").Value);
        }

        /// <summary>
        /// Copies the name and all nine factors. The name string reference is shared, which is
        /// harmless because strings are immutable.
        /// </summary>
        public ReadymadeCombination(ReadymadeCombination aCombination)
        {
            Name = aCombination.Name;
            GenericFactor = aCombination.GenericFactor;
            DeadFactor = aCombination.DeadFactor;
            LiveFactor = aCombination.LiveFactor;
            WindFactor = aCombination.WindFactor;
            SeismFactor = aCombination.SeismFactor;
            EarthPressureFactor = aCombination.EarthPressureFactor;
            LiquidPressureFactor = aCombination.LiquidPressureFactor;
            SettlementFactor = aCombination.SettlementFactor;
            TemperatureFactor = aCombination.TemperatureFactor;
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Setters store any value, including negative or zero factors, with no range check.
        /// </summary>
        public float GenericFactor
        {
            get { return _GenericFactor; }
            set { _GenericFactor = value; }
        }
        public float DeadFactor
        {
            get { return _DeadFactor; }
            set { _DeadFactor = value; }
        }
        public float LiveFactor
        {
            get { return _LiveFactor; }
            set { _LiveFactor = value; }
        }
        public float WindFactor
        {
            get { return _WindFactor; }
            set { _WindFactor = value; }
        }
        public float SeismFactor
        {
            get { return _SeismFactor; }
            set { _SeismFactor = value; }
        }

        public float EarthPressureFactor
        {
            get { return _EarthPressureFactor; }
            set { _EarthPressureFactor = value; }
        }
        public float LiquidPressureFactor
        {
            get { return _LiquidPressureFactor; }
            set { _LiquidPressureFactor = value; }
        }
        public float SettlementFactor
        {
            get { return _SettlementFactor; }
            set { _SettlementFactor = value; }
        }
        public float TemperatureFactor
        {
            get { return _TemperatureFactor; }
            set { _TemperatureFactor = value; }
        }
    }
}
