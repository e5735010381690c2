/*
 * A dialog that edits a sections standard's name, length unit and three integer exponents, or
 * creates a new standard when given null. The exponents are parsed into fields when their boxes
 * lose focus and again on OK. OK then writes each differing value onto OriginalStandard and sets
 * StandardModified. A new standard starts out modified, so it counts as a change even if nothing
 * is edited.
 */
using System.Windows;
using LiniaModel;
using Sections;

namespace Linia2D
{
    public partial class EditSectionsStandardWindow : Window
    {
        public SectionsStandard OriginalStandard;
        public bool StandardModified = false;

        /// <summary>
        /// Edited exponents, written to the standard only on OK.
        /// </summary>
        int LFactorExp, AFactorExp, IFactorExp;

        public EditSectionsStandardWindow(SectionsStandard aStandard)
        {
            InitializeComponent();
            if (aStandard == null)
            {
                Title = "New Sections Standard";
                aStandard = new SectionsStandard();
                aStandard.Name = "New Standard";
                StandardModified = true;
            }
            OriginalStandard = aStandard;

            NameTB.Text = OriginalStandard.Name;
            LengthUnitCB.ItemsSource = Units.LengthUnits;
            // Selects the entry of Units.LengthUnits found by the standard's unit short name, so
            // the selection is one of the list's own items.
            LengthUnitCB.SelectedValue = Units.LengthUnits[OriginalStandard.LengthUnit.ShortName];
            LFactorExp = OriginalStandard.LFactorExp;
            LFactorExpTB.Text = LFactorExp.ToString();
            AFactorExp = OriginalStandard.AFactorExp;
            AFactorExpTB.Text = AFactorExp.ToString();
            IFactorExp = OriginalStandard.IFactorExp;
            IFactorExpTB.Text = IFactorExp.ToString();
        }

        private void LFactorExpTB_LostFocus(object sender, RoutedEventArgs e)
        {
            // On failure int.TryParse sets the field to 0, and the box is set to match. For
            // example, "x" leaves LFactorExp at 0 and the box showing "0".
            if (!int.TryParse(LFactorExpTB.Text, out LFactorExp))
            {
                LFactorExpTB.Text = "0";
            }
        }

        private void AFactorExpTB_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(AFactorExpTB.Text, out AFactorExp))
            {
                AFactorExpTB.Text = "0";
            }
        }

        private void IFactorExpTB_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(IFactorExpTB.Text, out IFactorExp))
            {
                IFactorExpTB.Text = "0";
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            LFactorExpTB_LostFocus(sender, e);
            AFactorExpTB_LostFocus(sender, e);
            IFactorExpTB_LostFocus(sender, e);
            if (OriginalStandard.Name != NameTB.Text)
            {
                StandardModified = true;
                OriginalStandard.Name = NameTB.Text;
            }

            // Units are compared by short name rather than by object, so choosing the same unit
            // again is not a change.
            BasicUnit lengthUnit = (BasicUnit)LengthUnitCB.SelectedValue;
            if (OriginalStandard.LengthUnit.ShortName != lengthUnit.ShortName)
            {
                StandardModified = true;
                OriginalStandard.LengthUnit = lengthUnit;
            }

            if (OriginalStandard.LFactorExp != LFactorExp)
            {
                StandardModified = true;
                OriginalStandard.LFactorExp = LFactorExp;
            }

            if (OriginalStandard.AFactorExp != AFactorExp)
            {
                StandardModified = true;
                OriginalStandard.AFactorExp = AFactorExp;
            }

            if (OriginalStandard.IFactorExp != IFactorExp)
            {
                StandardModified = true;
                OriginalStandard.IFactorExp = IFactorExp;
            }

            DialogResult = true;
        }
    }
}
