/*
 * Modal WPF dialog that lists the model's sections in a grid and works either as a picker
 * (forSelection true) or as a section manager. The constructor appends unit names to the property
 * column headers, and Loaded binds the grid to Model.CurModel.Struct.Sections through the
 * "sectionViewSource" resource. A double-click confirms the choice in picker mode and opens the
 * editor otherwise. New and edited sections go through EditSectionWindow, and its OriginalSection
 * is the object that gets added or reselected. Deletion is refused while any member still uses the
 * section, and SectionsChanged tells the caller that the model was altered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using LiniaModel;
using Section = LiniaModel.Section;


namespace Linia2D
{
    /// <summary>
    /// Interaction logic for SectionSelectInGridWindow.xaml
    /// </summary>
    public partial class SectionSelectInGridWindow : Window
    {
        /// <summary>
        /// Bound in Loaded; the edit, new and delete handlers refresh its view so the grid shows
        /// their changes.
        /// </summary>
        private System.Windows.Data.CollectionViewSource sectionViewSource;

        public Section SectionSelected;

        /// <summary>
        /// Decides what a double-click does and whether OK's enabled state is updated after
        /// sections are added or deleted.
        /// </summary>
        private Boolean _ForSelection;

        public bool SectionsChanged;

        public SectionSelectInGridWindow(Boolean forSelection)
        {
            InitializeComponent();
            DataGridColumn AreaCol = SectionsDataGrid.Columns[1];
            String AreaHeader = (String)AreaCol.Header;
            // "\r\n" puts the unit on a second header line; the unit name comes from the model's
            // input units.
            AreaCol.Header = AreaHeader + "\r\n(" + LiniaModel.Units.AreaUnit.ShortName(Model.CurModel.InputUnits) + ")";

            DataGridColumn IxCol = SectionsDataGrid.Columns[2];
            String IxHeader = (String)IxCol.Header;
            IxCol.Header = IxHeader + "\r\n(" + LiniaModel.Units.InertiaUnit.ShortName(Model.CurModel.InputUnits) + ")";

            DataGridColumn AyCol = SectionsDataGrid.Columns[3];
            String AyHeader = (String)AyCol.Header;
            // Column 3 also uses the area unit, the same one as column 1.
            AyCol.Header = AyHeader + "\r\n(" + LiniaModel.Units.AreaUnit.ShortName(Model.CurModel.InputUnits) + ")";

            DataGridColumn HCol = SectionsDataGrid.Columns[4];
            String HHeader = (String)HCol.Header;
            HCol.Header = HHeader + "\r\n(" + Model.CurModel.InputUnits.LengthUnit.ShortName + ")";
            if (forSelection)
            {
                this.Title = "Select a Section";
            }
            _ForSelection = forSelection;
        }

        private void sectionSelectInGridWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // OK starts disabled when there are no sections, in both modes.
            OkBtn.IsEnabled = Model.CurModel.Struct.Sections.Count > 0;
            sectionViewSource = ((System.Windows.Data.CollectionViewSource)(this.FindResource("sectionViewSource")));
            sectionViewSource.Source = Model.CurModel.Struct.Sections;
        }

        private void SectionsDataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
                if (_ForSelection)
                    OkBtn_Click(sender, new RoutedEventArgs());
                else
                    EditSectionButton_Click(sender, new RoutedEventArgs());

        }

        private void EditSectionButton_Click(object sender, RoutedEventArgs e)
        {
            Section mySection = (Section)SectionsDataGrid.SelectedItem;
            if (mySection != null)
            {
                EditSectionWindow editSectionWindow = new EditSectionWindow(mySection);
                editSectionWindow.Owner = this;
                Boolean? bresult = editSectionWindow.ShowDialog();
                if (bresult == true && editSectionWindow.SectionChanged)
                {
                    sectionViewSource.View.Refresh();
                    // After the refresh, the edited section is selected again so the highlighted
                    // row stays on it.
                    SectionsDataGrid.SelectedItem = editSectionWindow.OriginalSection;
                    SectionsChanged = true;
                }
            }

        }



        private void NewSectionButton_Click(object sender, RoutedEventArgs e)
        {
            EditSectionWindow editSectionWindow = new EditSectionWindow(new Section());
            editSectionWindow.Owner = this;
            Boolean? bresult = editSectionWindow.ShowDialog();
            if (bresult == true)
            {
                SectionsChanged = true;
                // The section is added to the structure only after the editor returns true, and
                // the object added is the editor's OriginalSection.
                Model.CurModel.Struct.AddSection(editSectionWindow.OriginalSection);
                sectionViewSource.View.Refresh();
                if (_ForSelection)
                    OkBtn.IsEnabled = Model.CurModel.Struct.Sections.Count > 0;
                SectionsDataGrid.SelectedItem = editSectionWindow.OriginalSection;
            }
        }

        private void DelSectionButton_Click(object sender, RoutedEventArgs e)
        {
            Section SelectedSection = (Section)SectionsDataGrid.SelectedItem;
            if (SelectedSection != null)
            {
                // Members are matched by their Sec reference; the section is removed from the
                // Sections collection only if no member refers to it.
                var AssignedMembers = Model.CurModel.Struct.Members.Where(el => el.Sec == SelectedSection);
                if (AssignedMembers.Count() == 0)
                {
                    Model.CurModel.Struct.Sections.Remove(SelectedSection);
                    SectionsChanged = true;
                    sectionViewSource.View.Refresh();
                    if (_ForSelection)
                        OkBtn.IsEnabled = Model.CurModel.Struct.Sections.Count > 0;
                }
                else
                    MessageBox.Show("Section  " + SelectedSection.Name + " is in use in the model.\r\nIt can't be deleted", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // There is no null check here, so in picker mode with no row selected the dialog still
            // closes with true and SectionSelected set to null.
            SectionSelected = (Section)SectionsDataGrid.SelectedItem;
            this.DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

    }
}
