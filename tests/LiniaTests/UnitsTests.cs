using System.Xml.Linq;
using LiniaModel;
using Xunit;

namespace LiniaTests
{
    public class UnitsTests
    {
        public UnitsTests()
        {
            Units.Initialize();
        }

        [Fact]
        public void ShortNamesFindTheirUnitAndKind()
        {
            Assert.Equal(BasicUnitKind.Length, Units.KindOf("cm"));
            Assert.Equal(BasicUnitKind.Force, Units.KindOf("kN"));
            Assert.Equal(BasicUnitKind.Angle, Units.KindOf("rad"));
            Assert.Equal(BasicUnitKind.None, Units.KindOf("furlong"));
            Assert.Equal("inches", Units.Unit("in").LongName);
            Assert.Null(Units.Unit("furlong"));
        }

        [Fact]
        public void ModelUnitsSurviveTheirXmlRoundTrip()
        {
            ModelUnitsC units = new ModelUnitsC(Units.LengthUnits["cm"], Units.ForceUnits["Tf"], Units.TempUnits["°F"], Units.AngleUnits["rad"], Units.TimeUnits["sec"]);

            XElement xml = units.GetAsXml();
            ModelUnitsC read = new ModelUnitsC(XElement.Parse(xml.ToString()));

            Assert.Same(Units.LengthUnits["cm"], read.LengthUnit);
            Assert.Same(Units.ForceUnits["Tf"], read.ForceUnit);
            Assert.Same(Units.TempUnits["°F"], read.TempUnit);
            Assert.Same(Units.AngleUnits["rad"], read.AngleUnit);
            Assert.Same(Units.TimeUnits["sec"], read.TimeUnit);
        }
    }
}
