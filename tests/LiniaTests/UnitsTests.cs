/*
 * Checks the shared unit tables: lookup by short name, the XML round trip of a model's five units,
 * and conversion factors for basic and combined units. Every expected figure is worked out by hand
 * from the units' factors.
 */
using System.Xml.Linq;
using LiniaModel;
using Xunit;

namespace LiniaTests
{
    public class UnitsTests
    {
        public UnitsTests()
        {
            // xUnit creates a new instance for each test, so the tables are filled before every
            // test reads them.
            Units.Initialize();
        }

        [Fact]
        public void ShortNamesFindTheirUnitAndKind()
        {
            Assert.Equal(BasicUnitKind.Length, Units.KindOf("cm"));
            Assert.Equal(BasicUnitKind.Force, Units.KindOf("kN"));
            Assert.Equal(BasicUnitKind.Angle, Units.KindOf("rad"));
            // A name that no table holds gives None from KindOf and null from Unit, with no
            // exception.
            Assert.Equal(BasicUnitKind.None, Units.KindOf("furlong"));
            Assert.Equal("inches", Units.Unit("in").LongName);
            Assert.Null(Units.Unit("furlong"));
        }

        [Fact]
        public void ModelUnitsSurviveTheirXmlRoundTrip()
        {
            // None of these is the kN or m of the parameterless ModelUnitsC, so a reader that fell
            // back to defaults would fail the asserts.
            ModelUnitsC units = new ModelUnitsC(Units.LengthUnits["cm"], Units.ForceUnits["Tf"], Units.TempUnits["°F"], Units.AngleUnits["rad"], Units.TimeUnits["sec"]);

            XElement xml = units.GetAsXml();
            // Parsing the serialized text sends the read through the string form, as a file would.
            ModelUnitsC read = new ModelUnitsC(XElement.Parse(xml.ToString()));

            // Assert.Same requires the reader to map each stored name back to the very instance in
            // the shared tables, not to an equal copy.
            Assert.Same(Units.LengthUnits["cm"], read.LengthUnit);
            Assert.Same(Units.ForceUnits["Tf"], read.ForceUnit);
            Assert.Same(Units.TempUnits["°F"], read.TempUnit);
            Assert.Same(Units.AngleUnits["rad"], read.AngleUnit);
            Assert.Same(Units.TimeUnits["sec"], read.TimeUnit);
        }

        // What Model.ConvertTo and the Solver multiply by, worked out by hand from the units' factors.
        [Fact]
        public void CombinedUnitsConvertBetweenModelUnits()
        {
            // The parameterless constructor gives kN and m, which the factors below assume.
            ModelUnitsC kNm = new ModelUnitsC();
            ModelUnitsC tfcm = new ModelUnitsC(Units.LengthUnits["cm"], Units.ForceUnits["Tf"], Units.TempUnits["°C"], Units.AngleUnits["deg"], Units.TimeUnits["sec"]);

            // 1 kN·m = (0.001 / 0.00980665) Tf · 100 cm = 10.19716 Tf·cm
            Assert.Equal(10.19716, Units.MomentUnit.ConversionFactor(kNm, tfcm), 3);
            // 1 kN/m = 0.1019716 Tf / 100 cm = 0.001019716 Tf/cm
            Assert.Equal(0.001019716, Units.DistributedForceUnit.ConversionFactor(kNm, tfcm), 7);
            // and back
            Assert.Equal(1 / 10.19716, Units.MomentUnit.ConversionFactor(tfcm, kNm), 5);
        }

        [Fact]
        public void BasicUnitsConvertWithinTheirKindOnly()
        {
            // FactorTo gives how many target units make one of this unit, so 1 m is 1000 mm, 1 ft
            // is 0.3048 m and 1 rad is about 57.296 deg.
            Assert.Equal(1000f, Units.LengthUnits["m"].FactorTo("mm"), 3);
            Assert.Equal(0.3048, Units.LengthUnits["ft"].FactorTo("m"), 4);
            Assert.Equal(57.29578, Units.AngleUnits["rad"].FactorTo("deg"), 3);
            // A target of another kind yields -1 in place of a factor.
            Assert.Equal(-1f, Units.LengthUnits["m"].FactorTo("kN"));
        }
    }
}
