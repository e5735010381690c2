/*
 * A dialog that edits a material's name, moduli, density and thermal coefficient. Typed numbers go
 * to _Material, which is built from the caller's material. Each numeric box is parsed when it
 * loses focus, and text that fails to parse is replaced by the last accepted value. On OK the
 * boxes are parsed once more, then only the fields that differ are written back to
 * OriginalMaterial, and MaterialChanged reports whether any did. The unit labels follow the
 * current model's input units.
 */
using System.Windows;
using LiniaModel;

namespace Linia2D
{
    /// <summary>
    /// Interaction logic for EditMaterialWindow.xaml
    /// </summary>
    public partial class EditMaterialWindow : Window
    {
        public Material OriginalMaterial;
        /// <summary>
        /// Holds the edited numbers; the name is not kept here but read straight from NameTB on OK.
        /// </summary>
        Material _Material;
        /// <summary>
        /// Stays false unless OK wrote at least one differing field, so a caller can skip work
        /// after an OK with no changes.
        /// </summary>
        public bool MaterialChanged;

        public EditMaterialWindow(Material aMaterial)
        {
            InitializeComponent();
            OriginalMaterial = aMaterial;
            _Material = new Material(aMaterial);
            NameTB.Text = _Material.Name;
            ETB.Text = _Material.E.ToString();
            GTB.Text = _Material.G.ToString();
            DensTB.Text = _Material.Dens.ToString();
            ThermCoeffTB.Text = _Material.ThermCoeff.ToString();
            UnitsE.Content = Units.StressUnit.ShortName(Model.CurModel.InputUnits);
            UnitsG.Content = Units.StressUnit.ShortName(Model.CurModel.InputUnits);
            UnitsDens.Content = Units.DensityUnit.ShortName(Model.CurModel.InputUnits);
            UnitsThermCoeff.Content = Units.ThermalStrainUnit.ShortName(Model.CurModel.InputUnits);
        }

        /// <summary>
        /// The box always ends up showing _Material.E: a valid number replaces it, and anything
        /// else, such as "abc" or an empty box, brings back the previous value.
        /// </summary>
        private void ETB_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            if (float.TryParse(ETB.Text, out val))
                _Material.E = val;
            ETB.Text = _Material.E.ToString();
        }

        private void GTB_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            if (float.TryParse(GTB.Text, out val))
                _Material.G = val;
            GTB.Text = _Material.G.ToString();
        }

        private void DensTB_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            if (float.TryParse(DensTB.Text, out val))
                _Material.Dens = val;
            DensTB.Text = _Material.Dens.ToString();
        }

        private void ThermCoeffTB_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            if (float.TryParse(ThermCoeffTB.Text, out val))
                _Material.ThermCoeff = val;
            ThermCoeffTB.Text = _Material.ThermCoeff.ToString();
        }

        /// <summary>
        /// Re-parsing every box first means a number still being typed, whose LostFocus has not
        /// run, is still taken.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            ETB_LostFocus(sender, e);
            GTB_LostFocus(sender, e);
            DensTB_LostFocus(sender, e);
            ThermCoeffTB_LostFocus(sender, e);

            // Each field is compared and copied on its own, so unchanged values are never
            // rewritten and the flag is set only by a real difference.
            if (OriginalMaterial.Name != NameTB.Text)
            {
                OriginalMaterial.Name = NameTB.Text;
                MaterialChanged = true;
            }

            if (OriginalMaterial.E != _Material.E)
            {
                OriginalMaterial.E = _Material.E;
                MaterialChanged = true;
            }

            if (OriginalMaterial.G != _Material.G)
            {
                OriginalMaterial.G = _Material.G;
                MaterialChanged = true;
            }

            if (OriginalMaterial.Dens != _Material.Dens)
            {
                OriginalMaterial.Dens = _Material.Dens;
                MaterialChanged = true;
            }

            if (OriginalMaterial.ThermCoeff != _Material.ThermCoeff)
            {
                OriginalMaterial.ThermCoeff = _Material.ThermCoeff;
                MaterialChanged = true;
            }

            DialogResult = true;
        }
    }
}
