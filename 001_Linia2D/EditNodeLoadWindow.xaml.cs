/*
 * Lets the user edit one node load in a modal dialog. All edits go to a working copy made from the
 * passed load, so Cancel leaves the original untouched. On OK, each field of the copy that differs
 * (force or moment, direction, value) is written back to the original, and LoadChanged is set if
 * any did.
 */
using System.Windows;
using LiniaModel;

namespace Linia2D {
    /// <summary>
    /// Interaction logic for EditNodeLoadWindow.xaml
    /// </summary>
    public partial class EditNodeLoadWindow : Window {
        /// <summary>
        /// The working copy, built from the caller's load. The radio buttons and the value box
        /// change only this copy until OK is pressed.
        /// </summary>
        private NodeLoad _NodeLoad;
        public NodeLoad TheNodeLoad;

        /// <summary>
        /// True after OK only if at least one of IsAForce, Dir or Value actually differed from the
        /// original.
        /// </summary>
        public bool LoadChanged;

        public EditNodeLoadWindow(NodeLoad nodeLoad) {
            _NodeLoad = new NodeLoad(nodeLoad);
            TheNodeLoad = nodeLoad;

            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Sets the radio buttons from the copy's state. Any direction other than DirX is shown
            // as Y.
            if (_NodeLoad.IsAForce) {
                this.ForceRB.IsChecked = true;
                if (TheNodeLoad.Dir == LoadDir.DirX) {
                    this.DirXRB.IsChecked = true;
                } else {
                    this.DirYRB.IsChecked = true;
                }
            } else {
                this.MomentRB.IsChecked = true;
            }
            this.ValueTB.Text = _NodeLoad.Value.ToString();
        }

        /// <summary>
        /// A moment has no X/Y choice, so both direction buttons are cleared and disabled, and Dir
        /// becomes DirZ.
        /// </summary>
        private void MomentRB_Checked(object sender, RoutedEventArgs e) {
            this.DirXRB.IsEnabled = false;
            this.DirXRB.IsChecked = false;
            this.DirYRB.IsEnabled = false;
            this.DirYRB.IsChecked = false;
            _NodeLoad.IsAForce = false;
            _NodeLoad.Dir = LoadDir.DirZ;
            labelValueUnit.Content = LiniaModel.Units.MomentUnit.ShortName(Model.CurModel.InputUnits);
        }

        private void ForceRB_Checked(object sender, RoutedEventArgs e) {
            // This guard makes the handler do nothing for any Checked event raised before the
            // window has loaded.
            if (this.IsLoaded) {
                this.DirXRB.IsEnabled = true;
                // Checking DirXRB also raises DirXRB_Checked, so switching back to force always
                // starts at DirX.
                this.DirXRB.IsChecked = true;
                this.DirYRB.IsEnabled = true;
                _NodeLoad.IsAForce = true;
                _NodeLoad.Dir = LoadDir.DirX;
                labelValueUnit.Content = Model.CurModel.InputUnits.ForceUnit.ShortName;
            }
        }

        private void DirXRB_Checked(object sender, RoutedEventArgs e) {
            _NodeLoad.Dir = LoadDir.DirX;
        }

        private void DirYRB_Checked(object sender, RoutedEventArgs e) {
            _NodeLoad.Dir = LoadDir.DirY;
        }

        private void ValueTB_LostFocus(object sender, RoutedEventArgs e) {
            float tmpval;
            // Text that fails to parse leaves the value unchanged. The box is then rewritten with
            // the current value, so typing "abc" reverts to the previous number.
            if (float.TryParse(ValueTB.Text, out tmpval)) {
                _NodeLoad.Value = tmpval;
            }
            ValueTB.Text = _NodeLoad.Value.ToString();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e) {
            if (TheNodeLoad.IsAForce != _NodeLoad.IsAForce) {
                TheNodeLoad.IsAForce = _NodeLoad.IsAForce;
                LoadChanged = true;
            }
            if (TheNodeLoad.Dir != _NodeLoad.Dir) {
                TheNodeLoad.Dir = _NodeLoad.Dir;
                LoadChanged = true;
            }
            // Commits any text still in the box before the value is compared, in case focus never
            // left it.
            ValueTB_LostFocus(sender, e);
            if (TheNodeLoad.Value != _NodeLoad.Value) {
                TheNodeLoad.Value = _NodeLoad.Value;
                LoadChanged = true;
            }
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }
    }
}
