/*
 * Edits one nodal displacement in a dialog. The constructor keeps the passed object and builds a
 * separate working instance from it. The radio buttons and the value box change only that working
 * instance. OK copies each field that differs back onto the passed object and sets
 * DisplacementChanged when any did. Cancel closes with DialogResult false and writes nothing back.
 */
using System.Windows;
using System.Windows.Controls;
using LiniaModel;

namespace Linia2D
{
    /// <summary>
    /// Логика взаимодействия для EditNodalDisplacementWindow.xaml
    /// </summary>
    public partial class EditNodalDisplacementWindow : Window
    {
        /// <summary>
        /// Working instance that receives every edit until OK; the passed object is not touched
        /// before then.
        /// </summary>
        NodalDisplacement _NodalDisplacement;
        public NodalDisplacement TheNodalDisplacement;
        public bool DisplacementChanged;

        public EditNodalDisplacementWindow(NodalDisplacement nodalDisplacement)
        {
            InitializeComponent();
            _NodalDisplacement = new NodalDisplacement(nodalDisplacement);
            TheNodalDisplacement = nodalDisplacement;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked raises the matching Checked handler, so this also sets
            // IsADisplacement and the unit label. Any direction other than DirX or DirY is shown
            // as DirZ.
            if (_NodalDisplacement.Dir == LoadDir.DirX)
                DirXRB.IsChecked = true;
            else if (_NodalDisplacement.Dir == LoadDir.DirY)
                DirYRB.IsChecked = true;
            else
                DirZRB.IsChecked = true;
            ValueTB.Text = _NodalDisplacement.Value.ToString();
        }

        private void DirXRB_Checked(object sender, RoutedEventArgs e)
        {
            _NodalDisplacement.Dir = LoadDir.DirX;
            _NodalDisplacement.IsADisplacement = true;
            labelValueUnit.Content = Model.CurModel.InputUnits.LengthUnit.ShortName;
        }

        private void DirYRB_Checked(object sender, RoutedEventArgs e)
        {
            _NodalDisplacement.Dir = LoadDir.DirY;
            _NodalDisplacement.IsADisplacement = true;
            labelValueUnit.Content = Model.CurModel.InputUnits.LengthUnit.ShortName;
        }

        private void DirZRB_Checked(object sender, RoutedEventArgs e)
        {
            _NodalDisplacement.Dir = LoadDir.DirZ;
            // The Z choice is stored as not a displacement, and its value is labelled in angle
            // units instead of length units.
            _NodalDisplacement.IsADisplacement = false;
            labelValueUnit.Content = Model.CurModel.InputUnits.AngleUnit.ShortName;
        }

        private void ValueTB_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            // Text that does not parse, for example "abc", leaves Value unchanged, and the box is
            // then rewritten with the stored value, so it never keeps showing a rejected entry.
            if (float.TryParse(ValueTB.Text, out val))
                _NodalDisplacement.Value = val;
            ValueTB.Text = _NodalDisplacement.Value.ToString();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Fields are compared one by one, so DisplacementChanged stays false when the dialog
            // is confirmed without any real change.
            if (TheNodalDisplacement.Dir != _NodalDisplacement.Dir)
            {
                TheNodalDisplacement.Dir = _NodalDisplacement.Dir;
                DisplacementChanged = true;
            }

            if (TheNodalDisplacement.IsADisplacement != _NodalDisplacement.IsADisplacement)
            {
                TheNodalDisplacement.IsADisplacement = _NodalDisplacement.IsADisplacement;
                DisplacementChanged = true;
            }

            if (TheNodalDisplacement.Value != _NodalDisplacement.Value)
            {
                TheNodalDisplacement.Value = _NodalDisplacement.Value;
                DisplacementChanged = true;
            }

            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
