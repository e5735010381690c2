/*
 * Asks for a member's top and bottom temperatures, in the model's temperature unit. Each box is
 * parsed when it loses focus, and text that fails to parse is reset to the last value. The caller
 * reads TopValue and BottomValue after OK.
 */
using System.Windows;
using LiniaModel;

namespace Linia2D {
    /// <summary>
    /// Asks the top and bottom temperatures of a member thermal load.
    /// </summary>
    public partial class EditThermalLoadWindow : Window {
        public float TopValue;
        public float BottomValue;

        public EditThermalLoadWindow(float topValue, float bottomValue) {
            InitializeComponent();
            TopValue = topValue;
            BottomValue = bottomValue;
            TopTB.Text = TopValue.ToString();
            BottomTB.Text = BottomValue.ToString();
            labelTopUnit.Content = Model.CurModel.InputUnits.TempUnit.ShortName;
            labelBottomUnit.Content = Model.CurModel.InputUnits.TempUnit.ShortName;
        }

        private void TopTB_LostFocus(object sender, RoutedEventArgs e) {
            float tmpval;
            if (float.TryParse(TopTB.Text, out tmpval)) {
                TopValue = tmpval;
            }
            TopTB.Text = TopValue.ToString();
        }

        private void BottomTB_LostFocus(object sender, RoutedEventArgs e) {
            float tmpval;
            if (float.TryParse(BottomTB.Text, out tmpval)) {
                BottomValue = tmpval;
            }
            BottomTB.Text = BottomValue.ToString();
        }

        /// <summary>
        /// Both boxes are parsed again so a value still being typed is taken. Nothing here compares
        /// with the starting values, so OK always means accept.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e) {
            TopTB_LostFocus(sender, e);
            BottomTB_LostFocus(sender, e);
            DialogResult = true;
        }
    }
}
