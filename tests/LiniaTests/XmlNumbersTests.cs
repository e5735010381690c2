using System.Globalization;
using System.Xml.Linq;
using LiniaModel;
using Xunit;

namespace LiniaTests
{
    // The numbers of the model file and of the readymade combinations are written with a dot,
    // and read the same on a machine whose decimal separator is a comma.
    public class XmlNumbersTests
    {
        private static T ReadWithDecimalComma<T>(System.Func<T> read)
        {
            CultureInfo former = CultureInfo.CurrentCulture;
            // InvariantCulture is read-only, so only the clone can take the changed separators.
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            // With a dot as group separator, a parse using the current culture would read "78.5"
            // as 785, so the assertions below would catch it.
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try
            {
                return read();
            }
            finally
            {
                // Restored in finally, so a failing read does not leave later tests on this thread
                // with the comma culture.
                CultureInfo.CurrentCulture = former;
            }
        }

        [Fact]
        public void MaterialIsReadInvariantly()
        {
            XElement xml = XElement.Parse("<Material name=\"Steel\" elasticitymodulus=\"2.1E+08\" shearmodulus=\"80769230\" density=\"78.5\" thermalexpcoeff=\"1.2E-05\" />");

            Material mat = ReadWithDecimalComma(() => new Material(xml));

            Assert.Equal(2.1e8f, mat.E);
            Assert.Equal(78.5f, mat.Dens);
            Assert.Equal(1.2e-5f, mat.ThermCoeff);

            // a file that an earlier build wrote on this machine, with its decimal commas, reads as it was written
            XElement earlier = XElement.Parse("<Material name=\"Steel\" elasticitymodulus=\"2,1E+08\" shearmodulus=\"80769230\" density=\"78,5\" thermalexpcoeff=\"1,2E-05\" />");
            Material read = ReadWithDecimalComma(() => new Material(earlier));
            Assert.Equal(2.1e8f, read.E);
            Assert.Equal(78.5f, read.Dens);
        }

        [Fact]
        public void ReadymadeCombinationIsReadInvariantly()
        {
            XElement xml = XElement.Parse("<ReadymadeCombination name=\"1.2D+1.6L\" deadfactor=\"1.2\" livefactor=\"1.6\" />");

            ReadymadeCombination rc = ReadWithDecimalComma(() => new ReadymadeCombination(xml));

            Assert.Equal(1.2f, rc.DeadFactor);
            Assert.Equal(1.6f, rc.LiveFactor);
            // An absent windfactor attribute reads as 0.
            Assert.Equal(0f, rc.WindFactor);
        }
    }
}
