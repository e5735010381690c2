/*
 * Edits a cross-section in a dialog. The constructor builds a working Section from the given one
 * and fills the text boxes and unit labels, and Window_Loaded binds the material list. Each box
 * writes into the working section when it loses focus. OK copies every field that differs back
 * onto OriginalSection and sets SectionChanged, while Cancel writes nothing back. A new material
 * or a library section can be picked during the edit, and both go into the working section.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using LiniaModel;
using Section = LiniaModel.Section;

namespace Linia2D
{
    /// <summary>
    /// Логика взаимодействия для EditSectionWindow.xaml
    /// </summary>
    public partial class EditSectionWindow : Window
    {
        public Section OriginalSection;
        /// <summary>
        /// Working section that holds all edits. It can be replaced by a library section, so it is
        /// not always the instance created in the constructor.
        /// </summary>
        Section _Section;
        public bool SectionChanged;

        public EditSectionWindow(Section aSection)
        {
            InitializeComponent();
            OriginalSection = aSection;
            _Section = new Section(aSection);
            NameTB.Text = _Section.Name;
            ATB.Text = _Section.A.ToString();
            ITB.Text = _Section.I.ToString();
            AyTB.Text = _Section.Ay.ToString();
            HTB.Text = _Section.H.ToString();
            Units_Area.Content = Units.AreaUnit.ShortName(Model.CurModel.InputUnits);
            Units_Inertia.Content = Units.InertiaUnit.ShortName(Model.CurModel.InputUnits);
            Units_ShearArea.Content = Units.AreaUnit.ShortName(Model.CurModel.InputUnits);
            Units_Height.Content = Model.CurModel.InputUnits.LengthUnit.ShortName;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The combo box lists the model's materials collection itself, so an index in the box
            // matches the index in that list, which MaterialCB_SelectionChanged relies on.
            Binding binding = new Binding();
            binding.Source = Model.CurModel.Struct.Materials;
            MaterialCB.SetBinding(ComboBox.ItemsSourceProperty, binding);

            // IndexOf gives -1 when the section's material is not in the list, which leaves the
            // combo box with no selection.
            MaterialCB.SelectedIndex = Model.CurModel.Struct.Materials.IndexOf(_Section.Material);
        }

        private void NameTB_LostFocus(object sender, RoutedEventArgs e)
        {
            _Section.Name = NameTB.Text;
        }

        private void ATB_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            // Invalid text keeps the previous value, and the box is reset to that value; I, Ay and
            // H below use the same pattern.
            if (float.TryParse(ATB.Text, out val))
                _Section.A = val;
            ATB.Text = _Section.A.ToString();
        }

        private void ITB_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            if (float.TryParse(ITB.Text, out val))
                _Section.I = val;
            ITB.Text = _Section.I.ToString();
        }

        private void AyTB_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            if (float.TryParse(AyTB.Text, out val))
                _Section.Ay = val;
            AyTB.Text = _Section.Ay.ToString();
        }

        private void HTB_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            if (float.TryParse(HTB.Text, out val))
                _Section.H = val;
            HTB.Text = _Section.H.ToString();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each of the six fields is compared and copied separately, and SectionChanged becomes
            // true if at least one of them differs.
            if (OriginalSection.Name != _Section.Name)
            {
                OriginalSection.Name = _Section.Name;
                SectionChanged = true;
            }

            if (OriginalSection.A != _Section.A)
            {
                OriginalSection.A = _Section.A;
                SectionChanged = true;
            }

            if (OriginalSection.I != _Section.I)
            {
                OriginalSection.I = _Section.I;
                SectionChanged = true;
            }

            if (OriginalSection.Ay != _Section.Ay)
            {
                OriginalSection.Ay = _Section.Ay;
                SectionChanged = true;
            }

            if (OriginalSection.H != _Section.H)
            {
                OriginalSection.H = _Section.H;
                SectionChanged = true;
            }

            if (OriginalSection.Material != _Section.Material)
            {
                OriginalSection.Material = _Section.Material;
                SectionChanged = true;
            }

            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void MaterialCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _Section.Material = Model.CurModel.Struct.Materials[MaterialCB.SelectedIndex];
        }

        private void NewMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            EditMaterialWindow emw = new EditMaterialWindow(new Material());
            emw.Owner = this;
            bool? DR = emw.ShowDialog();

            if (DR == true)
            {
                // The new material is added to the model straight away, so it stays in the
                // materials list even if this dialog is later cancelled.
                _Section.Material = emw.OriginalMaterial;
                Model.CurModel.Struct.Materials.Add(_Section.Material);
                MaterialCB.SelectedIndex = Model.CurModel.Struct.Materials.IndexOf(_Section.Material);
            }
        }

        private void SectionFromLibraryBtn_Click(object sender, RoutedEventArgs e)
        {
            SectionsLibraryWindow slw = new SectionsLibraryWindow(true);
            slw.Owner = this;
            bool? DR = slw.ShowDialog();
            if (DR == true)
            {
                // The working section becomes the object given by the library window, and the text
                // boxes are refilled from it. The unit labels are left as they were.
                _Section = slw.SectionSelected;
                NameTB.Text = _Section.Name;
                ATB.Text = _Section.A.ToString();
                ITB.Text = _Section.I.ToString();
                AyTB.Text = _Section.Ay.ToString();
                HTB.Text = _Section.H.ToString();
                // The library section takes the material currently chosen in the combo box, or
                // null when nothing is selected.
                _Section.Material = MaterialCB.SelectedIndex < 0 ? null : Model.CurModel.Struct.Materials[MaterialCB.SelectedIndex];
            }
        }
    }
}
