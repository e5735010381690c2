/*
 * Provides a dialog for viewing and editing the concentrated and distributed loads on one member
 * within the current load case of Model.CurModel. The constructor makes the member current and
 * appends unit names to the grid headers. Window_Loaded binds each grid's CollectionViewSource to
 * the current member's load collections. Add, edit and delete go through child
 * EditMemberLoadWindow dialogs or grid selection, and can be triggered by buttons, double-clicks
 * or keys. Any add, delete or accepted edit sets LoadsChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiniaModel;
using static LiniaModel.Units;
using System.Windows.Data;

namespace Linia2D
{
	/// <summary>
	/// Interaction logic for EditMemberLoadsWindow.xaml
	/// </summary>
    public partial class EditMemberLoadsWindow : Window
	{
        /// <summary>
        /// Taken from the window resources in Window_Loaded, so they stay null until then; the Add,
        /// Delete and Edit handlers rely on Loaded having already run.
        /// </summary>
        private CollectionViewSource memberConcLoadViewSource;
        private CollectionViewSource memberDistrLoadViewSource;
        /// <summary>
        /// Public so the code that opens this dialog can tell, after it closes, whether any load
        /// was added, deleted or changed through an accepted edit.
        /// </summary>
        public bool LoadsChanged = false;

        // Konstruktor

		public EditMemberLoadsWindow(Member aMember)
		{
			this.InitializeComponent();

            // Must run first: the add handlers build new loads for CurLoadCase.CurMember, and
            // Window_Loaded reads the per-member collections of the same load case.
            Model.CurModel.CurLoadCase.CurMember = aMember;

            // Nastavi popisky sloupcu v DataGridech
            ((DataGridTextColumn)this.memberConcLoadsDataGrid.Columns[3]).Header += "\r\n(" +
                        Model.CurModel.InputUnits.ForceUnit.ShortName + " | " + MomentUnit.ShortName(Model.CurModel.InputUnits) + ")";
            ((DataGridTextColumn)this.memberConcLoadsDataGrid.Columns[4]).Header += "\r\n(" + Model.CurModel.InputUnits.LengthUnit.ShortName + ")";

            ((DataGridTextColumn)this.memberDistrLoadDataGrid.Columns[3]).Header += "\r\n(" +
                        DistributedForceUnit.ShortName(Model.CurModel.InputUnits) + " | " + Model.CurModel.InputUnits.ForceUnit.ShortName + ")";
            ((DataGridTextColumn)this.memberDistrLoadDataGrid.Columns[4]).Header += "\r\n(" +
                        DistributedForceUnit.ShortName(Model.CurModel.InputUnits) + " | " + Model.CurModel.InputUnits.ForceUnit.ShortName + ")";
            ((DataGridTextColumn)this.memberDistrLoadDataGrid.Columns[5]).Header += "\r\n(" + Model.CurModel.InputUnits.LengthUnit.ShortName + ")";
            ((DataGridTextColumn)this.memberDistrLoadDataGrid.Columns[6]).Header += "\r\n(" + Model.CurModel.InputUnits.LengthUnit.ShortName + ")";
		}

        //---------------------------------------------------------------------------------------------
        //                                Ovladaci prvky tridy
        //-------------------------  Zakladni funkce formulare   -------------------------------------


        // Loaded
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            memberConcLoadViewSource = (CollectionViewSource)(this.FindResource("memberConcLoadViewSource"));
            memberConcLoadViewSource.Source = Model.CurModel.CurLoadCase.ConcLoadsAtCurrentMember;

            memberDistrLoadViewSource = (CollectionViewSource)(this.FindResource("memberDistrLoadViewSource"));
            memberDistrLoadViewSource.Source = Model.CurModel.CurLoadCase.DistrLoadsAtCurrentMember;
        }

        //KeyDown
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Tab 0 holds concentrated loads and any other tab holds distributed loads, so the
            // same keys act on whichever grid is visible.
            if (MemberLoadsTabControl.SelectedIndex == 0)
            {
                switch (e.Key)
                {
                    case Key.Add:
                    case Key.Insert:
                        AddConcLoadBtn_Click(sender, new RoutedEventArgs());
                        break;
                    case Key.Delete:
                    case Key.Subtract:
                        DeleteConcLoadBtn_Click(sender, new RoutedEventArgs());
                        break;
                    // Escape closes the dialog with a true result, just like OK, and does not
                    // discard changes already made.
                    case Key.Escape:
                        DialogResult = true;
                        break;
                }
            }
            else
            {
                switch (e.Key)
                {
                    case Key.Add:
                    case Key.Insert:
                        AddDistrLoadBtn_Click(sender, new RoutedEventArgs());
                        break;
                    case Key.Delete:
                    case Key.Subtract:
                        DeleteDistrLoadBtn_Click(sender, new RoutedEventArgs());
                        break;
                    case Key.Escape:
                        DialogResult = true;
                        break;
                }
            }
        }

        // OK
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        //---------------------- Concentrated Loads Tab ------------------------------

        // EditConcLoadBtn
        private void EditConcLoadBtn_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null when no row is selected, in which case nothing happens.
            MemberConcLoad loadToEdit = (MemberConcLoad)memberConcLoadsDataGrid.SelectedItem;
            if (loadToEdit != null)
            {
                // The dialog receives the existing load object rather than a copy made here, and
                // no list change follows, so the view is only refreshed to show edited values.
                EditMemberLoadWindow entryWin = new EditMemberLoadWindow(loadToEdit);
                entryWin.Title = "Edit Load";
                entryWin.Owner = this;
                bool? result = entryWin.ShowDialog();
                // LoadsChanged is left untouched if the user confirms without changing anything.
                if (result == true && entryWin.LoadChanged == true)
                {
                    this.LoadsChanged = true;
                    memberConcLoadViewSource.View.Refresh();
                }
            }
        }
        // AddConcLoadBtn
        private void AddConcLoadBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new load is pre-filled for the current member in direction LoadDir.DirY and is
            // only added to the model if the dialog returns true.
            EditMemberLoadWindow entryWin = new EditMemberLoadWindow(new MemberConcLoad(Model.CurModel.CurLoadCase.CurMember, LoadDir.DirY, true, true, true, 0f, 1f));
            entryWin.Title = "New Concentrated Load";
            entryWin.Owner = this;
            bool? result = entryWin.ShowDialog();
            if (result == true && result != null)
            {
                // What gets added is the load the dialog exposes as TheMemberConcLoad, not the
                // object passed to its constructor.
                Model.CurModel.CurLoadCase.MemberConcLoads.Add(entryWin.TheMemberConcLoad);
                this.LoadsChanged = true;
                // Source is reassigned rather than refreshed, so the grid is rebuilt from whatever
                // ConcLoadsAtCurrentMember returns after the addition.
                memberConcLoadViewSource.Source = Model.CurModel.CurLoadCase.ConcLoadsAtCurrentMember;
            }
        }
        // DeleteConcLoadBtn
        private void DeleteConcLoadBtn_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected row's load from the load case's full concentrated-load list,
            // then rebinds the grid to the current member's loads.
            Model.CurModel.CurLoadCase.MemberConcLoads.Remove((MemberConcLoad)memberConcLoadsDataGrid.SelectedItem);
            this.LoadsChanged = true;
            memberConcLoadViewSource.Source = Model.CurModel.CurLoadCase.ConcLoadsAtCurrentMember;
        }
        // Double-klik na radek v gridu
        private void memberConcLoadsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click reuses the edit button's logic, so it has no effect when no row is
            // selected.
            EditConcLoadBtn_Click(sender, new RoutedEventArgs());
        }

        //---------------------- Distributed Loads Tab ------------------------------

        // EditDistrLoadBtn
        private void EditDistrLoadBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as EditConcLoadBtn_Click, but for the distributed-load grid and its view
            // source.
            MemberDistrLoad loadToEdit = (MemberDistrLoad)memberDistrLoadDataGrid.SelectedItem;
            if (loadToEdit != null)
            {
                EditMemberLoadWindow entryWin = new EditMemberLoadWindow(loadToEdit);
                entryWin.Title = "Edit Load";
                entryWin.Owner = this;
                bool? result = entryWin.ShowDialog();
                if (result == true && entryWin.LoadChanged == true)
                {
                    this.LoadsChanged = true;
                    memberDistrLoadViewSource.View.Refresh();
                }
            }
        }
        // AddDistrLoadBtn
        private void AddDistrLoadBtn_Click(object sender, RoutedEventArgs e)
        {
            // The new distributed load is pre-filled for the current member in direction
            // LoadDir.DirY and is only added if the dialog returns true.
            EditMemberLoadWindow entryWin = new EditMemberLoadWindow(new MemberDistrLoad(Model.CurModel.CurLoadCase.CurMember, LoadDir.DirY, true, true, true, 0f, 0f, 0f, 1f));
            entryWin.Title = "New Distributed Load";
            entryWin.Owner = this;
            bool? result = entryWin.ShowDialog();
            if (result == true && result != null)
            {
                Model.CurModel.CurLoadCase.MemberDistrLoads.Add(entryWin.TheMemberDistrLoad);
                this.LoadsChanged = true;
                // Rebinding from DistrLoadsAtCurrentMember makes the new load appear in the grid.
                memberDistrLoadViewSource.Source = Model.CurModel.CurLoadCase.DistrLoadsAtCurrentMember;
            }
        }
        // DeleteDistrLoadBtn
        private void DeleteDistrLoadBtn_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected row's load from the load case's full distributed-load list,
            // then rebinds the grid to the current member's loads.
            Model.CurModel.CurLoadCase.MemberDistrLoads.Remove((MemberDistrLoad)memberDistrLoadDataGrid.SelectedItem);
            this.LoadsChanged = true;
            memberDistrLoadViewSource.Source = Model.CurModel.CurLoadCase.DistrLoadsAtCurrentMember;
        }
        // Double-klik na radek v gridu
        private void memberDistrLoadDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditDistrLoadBtn_Click(sender, new RoutedEventArgs());
        }
	}
}
