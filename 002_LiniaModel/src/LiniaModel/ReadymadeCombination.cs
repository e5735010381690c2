using System.Globalization;
using System.Xml.Linq;

namespace LiniaModel
{
    [System.Serializable()]
    public class ReadymadeCombination
    {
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

        public ReadymadeCombination(XElement XCombination)
        {
            Name = XCombination.Attribute("name").Value;
            if (XCombination.Attribute("genericfactor") != null)
                GenericFactor = float.Parse(XCombination.Attribute("genericfactor").Value, CultureInfo.InvariantCulture);
            if (XCombination.Attribute("deadfactor") != null)
                DeadFactor = float.Parse(XCombination.Attribute("deadfactor").Value, CultureInfo.InvariantCulture);
            if (XCombination.Attribute("livefactor") != null)
                LiveFactor = float.Parse(XCombination.Attribute("livefactor").Value, CultureInfo.InvariantCulture);
            if (XCombination.Attribute("windfactor") != null)
                WindFactor = float.Parse(XCombination.Attribute("windfactor").Value, CultureInfo.InvariantCulture);
            if (XCombination.Attribute("seismfactor") != null)
                SeismFactor = float.Parse(XCombination.Attribute("seismfactor").Value, CultureInfo.InvariantCulture);
            if (XCombination.Attribute("earthPressurefactor") != null)
                EarthPressureFactor = float.Parse(XCombination.Attribute("earthPressurefactor").Value, CultureInfo.InvariantCulture);
            if (XCombination.Attribute("liquidPressurefactor") != null)
                LiquidPressureFactor = float.Parse(XCombination.Attribute("liquidPressurefactor").Value, CultureInfo.InvariantCulture);
            if (XCombination.Attribute("settlementfactor") != null)
                SettlementFactor = float.Parse(XCombination.Attribute("settlementfactor").Value, CultureInfo.InvariantCulture);
            if (XCombination.Attribute("temperaturefactor") != null)
                TemperatureFactor = float.Parse(XCombination.Attribute("temperaturefactor").Value, CultureInfo.InvariantCulture);
        }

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
