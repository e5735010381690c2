/*
 * Shows a sections library as a tree of standards and their categories, with a grid listing the
 * sections of the chosen category, and lets the user add, edit or remove entries or pick one
 * section for the model. The library is deserialized from a binary file in the user's application
 * data folder when the window loads, and is written back from OK when LibraryModified is set. The
 * tree's GotFocus handler and the grid's SelectionChanged handler both write the shared Selected,
 * CurStandard, CurCategory and CurUnits fields. The Edit, New and Remove buttons then act on
 * whatever type Selected holds. In selection mode, OK copies the chosen section, with axes swapped
 * when Rotated is checked, into SectionSelected, converted to the model's input units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using LiniaModel;
using Sections;

namespace Linia2D
{
    public partial class SectionsLibraryWindow : Window
    {
        /// <summary>
        /// Resource from the window's XAML that feeds the sections grid; its Source is swapped to
        /// the current category's section list, or set to null when no category is chosen.
        /// </summary>
        private System.Windows.Data.CollectionViewSource sectionViewSource;
        /// <summary>
        /// Result for the caller in selection mode, filled only by OkBtn_Click; it is a new
        /// LiniaModel.Section, not the library's own section object.
        /// </summary>
        public LiniaModel.Section SectionSelected;
        /// <summary>
        /// True when the window is opened to pick a section; OK then stays disabled until a grid
        /// row is selected.
        /// </summary>
        private bool _ForSelection;
        /// <summary>
        /// Set by every successful add, edit or remove, and checked in OkBtn_Click to decide
        /// whether the library file is rewritten.
        /// </summary>
        private bool LibraryModified;
        private SectionsLibrary TheSectionsLibrary;
        private SectionsStandard CurStandard;
        private SectionsCategory CurCategory;
        /// <summary>
        /// The model's input units with the length unit replaced by the current standard's, so area
        /// and inertia unit names and conversion factors follow that length unit.
        /// </summary>
        private ModelUnitsC CurUnits;
        /// <summary>
        /// Standards at an index below this in the tree's item list are read-only. Index this value
        /// or higher enables Edit, New and Remove.
        /// </summary>
        private int FirstUserStandardIndex;
        /// <summary>
        /// The node the buttons act on: a section from the grid, or a category, a standard or
        /// another tree value. Whichever of the two handlers ran last sets it.
        /// </summary>
        private Object Selected;

        /// <summary>
        /// Pass true to open the window as a picker, where OK returns a section in SectionSelected.
        /// </summary>
        public SectionsLibraryWindow(bool forSelection)
        {
            InitializeComponent();

            _ForSelection = forSelection;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Throws if the XAML defines no resource with this key, so it must match the name in
            // the markup.
            sectionViewSource = (System.Windows.Data.CollectionViewSource)this.FindResource("sectionViewSource");
            
            // Load saved library
            try
            {
                Stream stream = File.Open(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Linia2D\\Sections.llb", FileMode.Open);
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    TheSectionsLibrary = (Sections.SectionsLibrary)formatter.Deserialize(stream);
                }
                finally
                {
                    stream.Close();
                }
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
            {
                // A missing file or folder is treated as a first run: a new library is built and
                // written out at once, so the file exists on the next load.
                TheSectionsLibrary = new SectionsLibrary();
                SaveSectionsLibrary();
            }
            catch (Exception ex)
            {
                // the saved library stays as it is: a new one is shown, and saved over it only once it is changed
                MessageBox.Show("The sections library could not be read: " + ex.Message + "\r\nThe built-in sections are shown; the file is replaced only if the library is changed.",
                                "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                TheSectionsLibrary = new SectionsLibrary();
            }

            // Standards are the tree's top-level items; their index in RootItem.Items is what the
            // editability checks compare with FirstUserStandardIndex.
            RootItem.ItemsSource = TheSectionsLibrary.SectionsStandards;

            FirstUserStandardIndex = 3; // Hard coded
            if( _ForSelection )
            {
                OkBtn.IsEnabled = false;
            }
        }

        private void SaveSectionsLibrary()
        {
            // Creates the Linia2D folder if it is absent and does nothing if it already exists, so
            // File.Open below does not fail on a missing directory.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Linia2D");
            // FileMode.Create truncates an existing file, so the old content is gone as soon as
            // the stream opens, before serialization starts.
            Stream stream = File.Open(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Linia2D\\Sections.llb", FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();

            try
            {
                formatter.Serialize(stream, TheSectionsLibrary);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
            }
            finally
            {
                // The stream is closed whether serialization succeeds or throws.
                stream.Close();
            }
        }

        private void SectionsTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        /// <summary>
        /// Fills the property labels from a library section. When Rotated is checked, the weak-axis
        /// values (Iy, Ax, B) replace Ix, Ay and H, matching what OkBtn_Click copies. A null
        /// section clears all four labels.
        /// </summary>
        private void SetSectionValues(Sections.Section section)
        {
            if (section != null)
            {
                AreaLabel.Content = section.A.ToString();
                if (RotatedCB.IsChecked==false)
                {
                    InertiaLabel.Content = section.Ix.ToString();
                    ShearAreaLabel.Content = section.Ay.ToString();
                    HeightLabel.Content = section.H.ToString();
                }
                else
                {
                    InertiaLabel.Content = section.Iy.ToString();
                    ShearAreaLabel.Content = section.Ax.ToString();
                    HeightLabel.Content = section.B.ToString();
                }
            }
            else
            {
                AreaLabel.Content = "";
                InertiaLabel.Content = "";
                ShearAreaLabel.Content = "";
                HeightLabel.Content = "";
            }
       }


        private void RotatedCB_Click(object sender, RoutedEventArgs e)
        {
            if (RotatedCB.IsChecked == true)
            {
                // Turns the category picture 90 degrees about the point (50,50) in the image's own
                // coordinates, so the picture matches the rotated values.
                RotateTransform t = new RotateTransform(90, 50, 50);
                CategoryImage.RenderTransform = t;
            }
            else
            {
                CategoryImage.RenderTransform = Transform.Identity;
            }

            // Rotation changes which properties are shown, so the labels for the selected row are
            // recomputed.
            SetSectionValues(sectionDataGrid.SelectedItem as Sections.Section);
        }

        private void sectionDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the grid, as SectionsTreeView_GotFocus does with SelectedIndex = -1, lands
            // here. Returning early keeps Selected on the tree node, so the buttons still act on
            // that category or standard.
            if (sectionDataGrid.SelectedItem == null)
            {
                if (_ForSelection)
                    OkBtn.IsEnabled = false;
                return;
            }

            // From here on the buttons act on this section. New adds to CurCategory and Remove
            // removes from it.
            Selected = sectionDataGrid.SelectedItem;
            SetSectionValues(Selected as Sections.Section);

            // Edit, new and remove buttons are enabled only for user defined standard-category-sections
            if (RootItem.Items.IndexOf(CurStandard) >= FirstUserStandardIndex)
            {
                this.EditBtn.IsEnabled = true;
                this.EditBtn.ToolTip = "Edit selected Section";
                this.NewBtn.IsEnabled = true;
                this.NewBtn.ToolTip = "Add a new Section";
                this.DelBtn.IsEnabled = true;
                this.DelBtn.ToolTip = "Remove selected Section";
            }
            else
            {
                this.EditBtn.IsEnabled = false;
                this.EditBtn.ToolTip = "";
                this.NewBtn.IsEnabled = false;
                this.NewBtn.ToolTip = "";
                this.DelBtn.IsEnabled = false;
                this.DelBtn.ToolTip = "";
            }

            if (_ForSelection)
            {
                OkBtn.IsEnabled = true;
            }
       }

        private void sectionDataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // In selection mode, a left double click on a row accepts it like OK.
            if ((e.ChangedButton == MouseButton.Left) && (e.ClickCount == 2) && _ForSelection && (sectionDataGrid.SelectedItem != null))
            {
                OkBtn_Click(sender, new RoutedEventArgs());
            }
        }

        private void SectionsTreeView_GotFocus(object sender, RoutedEventArgs e)
        {
            // SelectedValue may be a category, a standard or neither. For example, the root node
            // or nothing selected falls to the last branch, which only allows adding a standard.
            Selected = (sender as TreeView).SelectedValue;

            if (Selected is SectionsCategory)
            {
                CurCategory = Selected as SectionsCategory;
                // Points the grid at this category's live section list, so later adds and removes
                // to that list show after a View.Refresh.
                sectionViewSource.Source = CurCategory.Sections;
                sectionViewSource.View.Refresh();
                CategoryImage.Source = CurCategory.Thumbnail;
                CategoryImage.RenderTransform = Transform.Identity;
                RotatedCB.IsChecked = false;

                // Finds the standard that owns the category. The first standard whose category
                // list contains it becomes CurStandard, which sets the units and the editability
                // check.
                IEnumerable<SectionsStandard> parentStandards =
                    from el in TheSectionsLibrary.SectionsStandards
                    where el.SectionsCategories.Contains(CurCategory)
                    select el;
                CurStandard = parentStandards.First();

                CurUnits = new ModelUnitsC(Model.CurModel.InputUnits); // Creates a copy of InputUnits
                CurUnits.LengthUnit = Units.LengthUnits[CurStandard.LengthUnit.ShortName];

                // A nonzero exponent adds a power-of-ten prefix to the unit name. For example,
                // AFactorExp = 2 gives "10^2" followed by the area unit's short name, and 0 gives
                // the bare name. OkBtn_Click multiplies by the same power.
                UnitAreaLabel.Content = ((CurStandard.AFactorExp == 0) ? "" : ("10^" + CurStandard.AFactorExp.ToString())) + Units.AreaUnit.ShortName(CurUnits);
                UnitInertiaLabel.Content = ((CurStandard.IFactorExp == 0) ? "" : ("10^" + CurStandard.IFactorExp.ToString())) + Units.InertiaUnit.ShortName(CurUnits);
                UnitShearAreaLabel.Content = ((CurStandard.AFactorExp == 0) ? "" : ("10^" + CurStandard.AFactorExp.ToString())) + Units.AreaUnit.ShortName(CurUnits);
                UnitHeightLabel.Content = ((CurStandard.LFactorExp == 0) ? "" : ("10^" + CurStandard.LFactorExp.ToString())) + CurUnits.LengthUnit.ShortName;            


                // Edit, new and remove buttons are enabled only for user defined standard-categories
                if (RootItem.Items.IndexOf(CurStandard) >= FirstUserStandardIndex)
                {
                    this.EditBtn.IsEnabled = true;
                    this.EditBtn.ToolTip = "Edit selected Category";
                    this.NewBtn.IsEnabled = true;
                    this.NewBtn.ToolTip = "add a new Section";
                    this.DelBtn.IsEnabled = true;
                    this.DelBtn.ToolTip = "Remove selected Category";
                }
                else
                {
                    this.EditBtn.IsEnabled = false;
                    this.EditBtn.ToolTip = "";
                    this.NewBtn.IsEnabled = false;
                    this.NewBtn.ToolTip = "";
                    this.DelBtn.IsEnabled = false;
                    this.DelBtn.ToolTip = "";
                }
            }
            else if (Selected is SectionsStandard)
            {
                // A standard has no sections of its own, so the grid and the picture are emptied.
                sectionViewSource.Source = null;
                CategoryImage.Source = null;
                CurStandard = Selected as SectionsStandard;

                CurUnits = new ModelUnitsC(Model.CurModel.InputUnits); // Creates a copy of InputUnits
                CurUnits.LengthUnit = Units.LengthUnits[CurStandard.LengthUnit.ShortName];

                UnitAreaLabel.Content = ((CurStandard.AFactorExp == 0) ? "" : ("10^" + CurStandard.AFactorExp.ToString())) + Units.AreaUnit.ShortName(CurUnits);
                UnitInertiaLabel.Content = ((CurStandard.IFactorExp == 0) ? "" : ("10^" + CurStandard.IFactorExp.ToString())) + Units.InertiaUnit.ShortName(CurUnits);
                UnitShearAreaLabel.Content = ((CurStandard.AFactorExp == 0) ? "" : ("10^" + CurStandard.AFactorExp.ToString())) + Units.AreaUnit.ShortName(CurUnits);
                UnitHeightLabel.Content = ((CurStandard.LFactorExp == 0) ? "" : ("10^" + CurStandard.LFactorExp.ToString())) + CurUnits.LengthUnit.ShortName;


                // Edit, new and remove buttons are enabled only for user defined standards
                if (RootItem.Items.IndexOf(Selected) >= FirstUserStandardIndex)
                {
                    this.EditBtn.IsEnabled = true;
                    this.EditBtn.ToolTip = "Edit selected Standard";
                    this.NewBtn.IsEnabled = true;
                    this.NewBtn.ToolTip = "Add a new Category";
                    this.DelBtn.IsEnabled = true;
                    this.DelBtn.ToolTip = "Remove selected Standard";
                }
                else
                {
                    this.EditBtn.IsEnabled = false;
                    this.EditBtn.ToolTip = "";
                    this.NewBtn.IsEnabled = false;
                    this.NewBtn.ToolTip = "";
                    this.DelBtn.IsEnabled = false;
                    this.DelBtn.ToolTip = "";
                }
            }
            else
            {
                sectionViewSource.Source = null;
                this.EditBtn.IsEnabled = false;
                this.EditBtn.ToolTip = "";
                this.NewBtn.IsEnabled = true;
                this.NewBtn.ToolTip = "Add a new Standard";
                this.DelBtn.IsEnabled = false;
                this.DelBtn.ToolTip = "";

                // With no standard there are no units to show, so dashes are shown instead.
                UnitAreaLabel.Content = "-";
                UnitInertiaLabel.Content = "-";
                UnitShearAreaLabel.Content = "-";
                UnitHeightLabel.Content = "-";
            }

            // A new tree node invalidates any previous row, so the labels are cleared and the grid
            // is deselected. This runs SelectionChanged with no item.
            SetSectionValues(null);
            sectionDataGrid.SelectedIndex = -1;

            if (_ForSelection)
            {
                // SelectedIndex was just set to -1, so SelectedItem is null here and OK ends up
                // disabled until a row is picked.
                OkBtn.IsEnabled = sectionDataGrid.SelectedItem == null ? false : true;
            }
        }

        /// <summary>
        /// Dispatches on the type of Selected, so the button edits a grid section, a category or a
        /// standard depending on which control last set Selected.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Selected is Sections.Section) // Edit a section
            {
                EditFullSectionWindow editWindow = new EditFullSectionWindow(Selected as Sections.Section, CurStandard);
                editWindow.Owner = this;
                bool? DialogOK = editWindow.ShowDialog();
                if (DialogOK == true)
                {
                    if (editWindow.SectionModified)
                    {
                        // The dialog changes the section object in place, so the grid and labels
                        // only need redrawing.
                        sectionViewSource.View.Refresh();
                        SetSectionValues(sectionDataGrid.SelectedItem as Sections.Section);
                        LibraryModified = true;
                    }
                }
            }
            else if (Selected is Sections.SectionsCategory) // Edit a SectionsCategory
            {
                EditSectionsCategoryWindow editWindow = new EditSectionsCategoryWindow(Selected as SectionsCategory);
                editWindow.Owner = this;
                bool? DialogOK = editWindow.ShowDialog();
                if (DialogOK == true)
                {
                    if (editWindow.CategoryModified)
                    {
                        // Items.Refresh rebuilds the tree items so a changed name shows.
                        RootItem.Items.Refresh();
                        RootItem.UpdateLayout(); // Suggested by http://stackoverflow.com/questions/966751/wpf-databinding-changes-hot-deselection-of-selected-items-in-treeview
                        // Focus moves back to the tree from the clicked button, which runs
                        // SectionsTreeView_GotFocus to reload the grid, units and buttons for the
                        // still-selected node.
                        SectionsTreeView.Focus();
                        LibraryModified = true;
                    }
                }
            }
            else // Edit a SectionsStandard
            {
                EditSectionsStandardWindow editWindow = new EditSectionsStandardWindow(Selected as SectionsStandard);
                bool? DialogOK = editWindow.ShowDialog();
                if (DialogOK == true)
                {
                    if (editWindow.StandardModified)
                    {
                        RootItem.Items.Refresh();
                        RootItem.UpdateLayout(); 
                        SectionsTreeView.Focus();
                        LibraryModified = true;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one level below the selected kind of node, but a selected section adds a sibling to
        /// CurCategory. The dialog gets a null item, and its OriginalSection, OriginalCategory or
        /// OriginalStandard holds the new object on OK.
        /// </summary>
        private void NewBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Selected is Sections.Section) // Add a new section
            {
                EditFullSectionWindow newWindow = new EditFullSectionWindow(null, CurStandard);
                newWindow.Owner = this;
                bool? DialogOK = newWindow.ShowDialog();
                if (DialogOK == true)
                {
                    (CurCategory.Sections).Add(newWindow.OriginalSection);
                    sectionViewSource.View.Refresh();
                    // Selecting the new row runs SelectionChanged, which shows its values and
                    // makes it the Selected item.
                    sectionDataGrid.SelectedItem = newWindow.OriginalSection;
                    LibraryModified = true;
                }
            }
            else if (Selected is Sections.SectionsCategory) // Add a section
            {
                // Create a new section with empty values
                EditFullSectionWindow newWindow = new EditFullSectionWindow(null, CurStandard);
                newWindow.Owner = this;
                bool? DialogOK = newWindow.ShowDialog();
                if (DialogOK == true)
                {
                    (Selected as Sections.SectionsCategory).Sections.Add(newWindow.OriginalSection);
                    sectionViewSource.View.Refresh();
                    LibraryModified = true;
                }
            }
            else if (Selected is Sections.SectionsStandard) // Add a new SectionsCategory
            {
                EditSectionsCategoryWindow newWindow = new EditSectionsCategoryWindow(null);
                newWindow.Owner = this;
                bool? DialogOK = newWindow.ShowDialog();
                if (DialogOK == true)
                {
                    (Selected as Sections.SectionsStandard).SectionsCategories.Add(newWindow.OriginalCategory);
                    RootItem.Items.Refresh();
                    RootItem.UpdateLayout(); 
                    SectionsTreeView.Focus();
                    LibraryModified = true;
                }
            }
            else // Add a new SectionsStandard
            {
                EditSectionsStandardWindow newWindow = new EditSectionsStandardWindow(null);
                newWindow.Owner = this;
                bool? DialogOK = newWindow.ShowDialog();
                if (DialogOK == true)
                {
                    // New standards are appended after the existing ones, so their index is not
                    // below the last standard's.
                    TheSectionsLibrary.SectionsStandards.Add(newWindow.OriginalStandard);
                    RootItem.Items.Refresh();
                    RootItem.UpdateLayout(); 
                    SectionsTreeView.Focus();
                    LibraryModified = true;
                }                
            }
        }

        /// <summary>
        /// Each removal asks for confirmation first and changes the in-memory library only. The
        /// file is rewritten later by OK.
        /// </summary>
        private void DelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Selected is Sections.Section) // Remove a section
            {
                if (MessageBox.Show("Section " + (Selected as Sections.Section).Name + " will be permanently removed.\r\nProceed anyway?", "Warning", 
                                      MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    (CurCategory.Sections).Remove(Selected as Sections.Section);
                    sectionViewSource.View.Refresh();
                    LibraryModified = true;
                }
            }
            else if (Selected is Sections.SectionsCategory) // Remove a SectionsCategory
            {
                if (MessageBox.Show("Category " + (Selected as SectionsCategory).Name + " will be permanently removed.\r\nProceed anyway?", "Warning",
                                      MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // The category is removed from CurStandard, the standard found for it when it
                    // was focused in the tree.
                    CurStandard.SectionsCategories.Remove(Selected as SectionsCategory);
                    RootItem.Items.Refresh();
                    RootItem.UpdateLayout();
                    SectionsTreeView.Focus();
                    LibraryModified = true;
                }
            }
            else // Remove SectionsStandard
            {
                if (MessageBox.Show("Standard " + (Selected as SectionsStandard).Name + " will be permanently removed.\r\nProceed anyway?", "Warning",
                      MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // The last branch also runs when Selected is neither a section nor a category.
                    TheSectionsLibrary.SectionsStandards.Remove(Selected as SectionsStandard);
                    RootItem.Items.Refresh();
                    RootItem.UpdateLayout();
                    SectionsTreeView.Focus();
                    LibraryModified = true;
                }
            }
        }

        /// <summary>
        /// In selection mode, builds SectionSelected from the grid row. It then writes the library
        /// if it changed and closes the dialog with a true result.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_ForSelection)
            {
                // For a rotated pick, the name gets a "_90deg-rot" suffix, and weak-axis Ax, Iy
                // and B take the place of Ay, Ix and H. This matches the values shown by
                // SetSectionValues.
                Sections.Section se = (sectionDataGrid.SelectedItem as Sections.Section);
                if (RotatedCB.IsChecked == false)
                    SectionSelected = new LiniaModel.Section(se.Name, se.A, se.Ay, se.Ix, se.H);
                else
                    SectionSelected = new LiniaModel.Section(se.Name + "_90deg-rot", se.A, se.Ax, se.Iy, se.B);

                // Each value is converted from the standard's units to the model's input units and
                // scaled by the standard's power of ten. For example, a stored A of 5.38 with
                // AFactorExp = 2 becomes 538 times the area conversion factor.
                SectionSelected.A *= Units.AreaUnit.ConversionFactor(CurUnits, Model.CurModel.InputUnits) * (float)Math.Pow(10,CurStandard.AFactorExp);
                SectionSelected.Ay *= Units.AreaUnit.ConversionFactor(CurUnits, Model.CurModel.InputUnits) * (float)Math.Pow(10, CurStandard.AFactorExp);
                SectionSelected.I *= Units.InertiaUnit.ConversionFactor(CurUnits, Model.CurModel.InputUnits) * (float)Math.Pow(10, CurStandard.IFactorExp);
                // Height is a length, so it is converted with the length unit's own factor rather
                // than through Units.AreaUnit.
                SectionSelected.H *= CurUnits.LengthUnit.FactorTo(Model.CurModel.InputUnits.LengthUnit.ShortName) * (float)Math.Pow(10, CurStandard.LFactorExp);
            }

            if (LibraryModified)
            {
                SaveSectionsLibrary();
            }

            // Setting DialogResult closes the window and returns true from ShowDialog to the
            // caller.
            this.DialogResult = true;
        }
    }
}
