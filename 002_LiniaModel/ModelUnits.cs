/*
 * Holds the base unit chosen for each of the five dimensions of a model, and reads or writes that
 * choice as an InputUnits XML element. The default and XML constructors look units up in the
 * static Units tables, so Units.Initialize must have run first.
 */
using System;
using System.Xml.Linq;

namespace LiniaModel {
    [Serializable]
    public class ModelUnitsC {

        private string _Name;
        private BasicUnit _LengthUnit;
        private BasicUnit _ForceUnit;
        private BasicUnit _TempUnit;
        private BasicUnit _AngleUnit;
        private BasicUnit _TimeUnit;

        /// <summary>
        /// The default system is metres, kilonewtons, Celsius, degrees and seconds.
        /// </summary>
        public ModelUnitsC() {
            _LengthUnit = Units.LengthUnits["m"];
            _ForceUnit = Units.ForceUnits["kN"];
            _TempUnit = Units.TempUnits["°C"];
            _AngleUnit = Units.AngleUnits["deg"];
            _TimeUnit = Units.TimeUnits["sec"];
        }
        /// <summary>
        /// Each attribute value must be a key in the matching table. A missing attribute fails on
        /// .Value, and an unknown name throws KeyNotFoundException. Name is not read.
        /// </summary>
        public ModelUnitsC(XElement XInputUnits) {
            LengthUnit = LiniaModel.Units.LengthUnits[XInputUnits.Attribute("length").Value];
            ForceUnit = LiniaModel.Units.ForceUnits[XInputUnits.Attribute("force").Value];
            TempUnit = LiniaModel.Units.TempUnits[XInputUnits.Attribute("temperature").Value];
            AngleUnit = LiniaModel.Units.AngleUnits[XInputUnits.Attribute("angle").Value];
            TimeUnit = LiniaModel.Units.TimeUnits[XInputUnits.Attribute("time").Value];
        }
        public ModelUnitsC(
                BasicUnit lengthUnit, BasicUnit forceUnit, BasicUnit tempUnit, BasicUnit angleUnit, BasicUnit timeUnit) {
            _LengthUnit = lengthUnit;
            _ForceUnit = forceUnit;
            _TempUnit = tempUnit;
            _AngleUnit = angleUnit;
            _TimeUnit = timeUnit;
        }
        /// <summary>
        /// Shares the same BasicUnit references instead of copying them, and leaves Name unset.
        /// </summary>
        public ModelUnitsC(ModelUnitsC aUnits) 
            : this(aUnits.LengthUnit, aUnits.ForceUnit, aUnits.TempUnit, aUnits.AngleUnit, aUnits.TimeUnit) {

        }

        public string Name {
            get { return _Name; }
            set { _Name = value;}
        }
        public BasicUnit LengthUnit {
            get { return _LengthUnit;}
            set { _LengthUnit = value;} 
        }
        public BasicUnit ForceUnit {
            get { return _ForceUnit;}
            set{ _ForceUnit = value;} 
        }
        public BasicUnit TempUnit {
            get { return _TempUnit;}
            set { _TempUnit = value;} 
        }
        public BasicUnit AngleUnit {
            get { return _AngleUnit;}
            set{ _AngleUnit = value;} 
        }
        public BasicUnit TimeUnit {
            get { return _TimeUnit;}
            set{ _TimeUnit = value;} 
        }
        /// <summary>
        /// Writes the same attribute names the XML constructor reads, so the element round-trips
        /// all five units, though not Name.
        /// </summary>
        internal XElement GetAsXml() {
            XElement retXml = new XElement("InputUnits",
                new XAttribute("length", _LengthUnit.ShortName),
                new XAttribute("force", _ForceUnit.ShortName),
                new XAttribute("temperature", _TempUnit.ShortName),
                new XAttribute("angle", _AngleUnit.ShortName),
                new XAttribute("time", _TimeUnit.ShortName)
                );
            return retXml;
        }

    }    
}
