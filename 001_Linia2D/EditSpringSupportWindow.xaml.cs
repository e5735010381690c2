/*
 * Asks for the direction and stiffness of a spring support; after OK the caller reads Dir and
 * Stiffness.
 */
using System.Windows;
using LiniaModel;

namespace Linia2D {
    /// <summary>
    /// Asks the direction and stiffness of a new spring support.
    /// </summary>
    public partial class EditSpringSupportWindow : Window {
        public DOF Dir = DOF.Dy;
        public float Stiffness;

        public EditSpringSupportWindow() {
            InitializeComponent();
            // Ticking DyRB runs DyRB_Checked, which sets the unit label, so the label is right
            // before any choice is made. Stiffness starts at 0.
            DyRB.IsChecked = true;
            ValueTB.Text = Stiffness.ToString();
        }

        private void DxRB_Checked(object sender, RoutedEventArgs e) {
            Dir = DOF.Dx;
            // Translational springs show a distributed-force unit for stiffness, while the
            // rotational spring uses the rotational stiffness unit.
            labelValueUnit.Content = Units.DistributedForceUnit.ShortName(Model.CurModel.InputUnits);
        }

        private void DyRB_Checked(object sender, RoutedEventArgs e) {
            Dir = DOF.Dy;
            labelValueUnit.Content = Units.DistributedForceUnit.ShortName(Model.CurModel.InputUnits);
        }

        private void GzRB_Checked(object sender, RoutedEventArgs e) {
            Dir = DOF.Gz;
            labelValueUnit.Content = Units.RotationalStiffness.ShortName(Model.CurModel.InputUnits);
        }

        /// <summary>
        /// A value that fails to parse leaves Stiffness unchanged and puts it back in the box.
        /// </summary>
        private void ValueTB_LostFocus(object sender, RoutedEventArgs e) {
            float tmpval;
            if (float.TryParse(ValueTB.Text, out tmpval)) {
                Stiffness = tmpval;
            }
            ValueTB.Text = Stiffness.ToString();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e) {
            // Parsing again here catches a value typed in the box that has not lost focus yet.
            ValueTB_LostFocus(sender, e);
            DialogResult = true;
        }
    }
}
