/*
 * Shows the model's materials in a grid where they can be added, edited and deleted, and in
 * selection mode lets the user pick one. Changes go straight into Model.CurModel.Struct.Materials
 * through EditMaterialWindow, after which the grid's view is refreshed and MaterialsChanged is set
 * for the caller. The chosen material comes back in MaterialSelected when the dialog closes with
 * true.
 */
using System;
using LiniaModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections;
using System.Windows.Data;

   
namespace Linia2D
{

    /// <summary>
    /// Interaction logic for MaterialSelectInGridWindow.xaml
    /// </summary>
    public partial class MaterialSelectInGridWindow : Window
    {
        public Material MaterialSelected;
        private CollectionViewSource materialViewSource;
        private bool _ForSelection;

        public bool MaterialsChanged;

        public MaterialSelectInGridWindow(bool forSelection)
	    {
		    this.InitializeComponent();
            // Each unit column header gets the model's input unit on a second line, in
            // parentheses.
            MaterialsDataGrid.Columns[1].Header += "\r\n(" + Units.StressUnit.ShortName(Model.CurModel.InputUnits) + ")";
            MaterialsDataGrid.Columns[2].Header += "\r\n(" + Units.StressUnit.ShortName(Model.CurModel.InputUnits) + ")";
            MaterialsDataGrid.Columns[3].Header += "\r\n(" + Units.DensityUnit.ShortName(Model.CurModel.InputUnits) + ")";
            MaterialsDataGrid.Columns[4].Header += "\r\n(" + Units.ThermalStrainUnit.ShortName(Model.CurModel.InputUnits) + ")";
            if (forSelection)
            {
                this.Title = "Select a Material";
            }
            // Decides whether a double-click confirms a choice or opens the editor, and whether OK
            // is kept in step with the list.
            _ForSelection = forSelection;
	    }
        
        private void materialSelectInGridWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // OK needs at least one material to pick from.
            this.OkBtn.IsEnabled = Model.CurModel.Struct.Materials.Count > 0;
            materialViewSource = ((CollectionViewSource)(this.FindResource("materialViewSource")));
            // The grid reads the model list through this view source, so later additions, edits
            // and deletions show once View.Refresh is called.
            materialViewSource.Source = Model.CurModel.Struct.Materials;
        }

        private void MaterialsDataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // A left double-click acts as OK in selection mode and as Edit otherwise.
                if (e.ClickCount == 2)
                {
                    if (_ForSelection)
                    {
                        OkBtn_Click(sender, new RoutedEventArgs());
                    }
                    else
                    {
                        EditMaterialButton_Click(sender, new RoutedEventArgs());
                    } 
                }
            }
        }

        private void EditMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            Material SelectedMaterial = (Material)MaterialsDataGrid.SelectedItem;
            EditMaterialWindow ed = new EditMaterialWindow(SelectedMaterial);
            ed.Owner = this;
            Nullable<bool> DialogRes = ed.ShowDialog();
            if (DialogRes == true)
            {
                // Only a confirmed, real change refreshes the grid, reselects the edited material
                // and marks the list as changed.
                if (ed.MaterialChanged == true)
                {
                    materialViewSource.View.Refresh();
                    MaterialsDataGrid.SelectedItem = ed.OriginalMaterial;
                    MaterialsChanged = true;
                }
            }
        }

        private void NewMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            EditMaterialWindow ed = new EditMaterialWindow(new Material());
            ed.Owner = this;
            Nullable<bool> DialogRes = ed.ShowDialog();
            if (DialogRes == true)
            {
                MaterialsChanged = true;
                // The new material enters the model only when the editor closes with OK, and is
                // then selected in the grid.
                Model.CurModel.Struct.Materials.Add(ed.OriginalMaterial);
                materialViewSource.View.Refresh();
                if (_ForSelection)
                {
                    OkBtn.IsEnabled = Model.CurModel.Struct.Materials.Count > 0;
                }
                MaterialsDataGrid.SelectedItem = ed.OriginalMaterial;
            }
            
        }

        private void DelMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            Material SelectedMaterial = (Material)MaterialsDataGrid.SelectedItem;
            // Deletion is allowed only when no section in the structure refers to the selected
            // material; otherwise the user is told it is in use.
            IEnumerable<Section> sectionsUseMaterialQuery = from el in Model.CurModel.Struct.Sections
                                                where el.Material == SelectedMaterial
                                                select el;
            if (sectionsUseMaterialQuery.Count() == 0)
            {
                Model.CurModel.Struct.Materials.Remove(SelectedMaterial);
                MaterialsChanged = true;
                materialViewSource.View.Refresh();
                if (_ForSelection)
                {
                    // OK follows whether any material is left to select.
                    OkBtn.IsEnabled = Model.CurModel.Struct.Materials.Count > 0;
                }
            }
            else
            {
                MessageBox.Show("Material  " + SelectedMaterial.Name + " is in use in the model.\r\nIt can't be deleted",
                                    "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            MaterialSelected = (Material)MaterialsDataGrid.SelectedItem;
            // Setting DialogResult closes the window, so ShowDialog returns true to the caller
            // with MaterialSelected filled from the grid.
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes with false, leaving MaterialSelected unset.
            DialogResult = false;
        }
	}
}
