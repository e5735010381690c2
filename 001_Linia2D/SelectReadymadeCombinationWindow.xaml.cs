/*
 * Lets the user edit a list of ready-made load combinations and pick one of them. The constructor
 * deep-copies each combination into a working list, which the grid shows through the view source
 * bound on load. The factor boxes and the new and delete buttons change only these copies. OK
 * replaces the caller's list contents with the copies and returns the grid's selected item, while
 * Cancel leaves the caller's list as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace Linia2D {
    /// <summary>
    /// Interaction logic for SelectReadymadeCombinationWindow.xaml
    /// </summary>
    public partial class SelectReadymadeCombinationWindow : Window {
        /// <summary>
        /// Set only by OK. It is the grid's selected item, one of the copies (or null if nothing is
        /// selected), and after OK that copy is also in the caller's list.
        /// </summary>
        public LiniaModel.ReadymadeCombination SelectedReadymadeCombination;

        private List<LiniaModel.ReadymadeCombination> _ReadymadeCombinationsSet;
        /// <summary>
        /// The caller's own list, kept so OK can refill it in place.
        /// </summary>
        private List<LiniaModel.ReadymadeCombination> TheReadymadeCombinationsSet;
        System.Windows.Data.CollectionViewSource readymadeCombinationViewSource;

        public SelectReadymadeCombinationWindow(List<LiniaModel.ReadymadeCombination> aReadymadeCombinationsSet) {
            InitializeComponent();

            _ReadymadeCombinationsSet = new List<LiniaModel.ReadymadeCombination>();
            foreach (LiniaModel.ReadymadeCombination RC in aReadymadeCombinationsSet) {
                _ReadymadeCombinationsSet.Add(new LiniaModel.ReadymadeCombination(RC));
            }
            TheReadymadeCombinationsSet = aReadymadeCombinationsSet;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e) {
            SelectedReadymadeCombination = (LiniaModel.ReadymadeCombination)readymadeCombinationDataGrid.SelectedItem;

            // Clearing and refilling, rather than replacing, keeps the caller's List instance, so
            // the caller sees the edited set.
            TheReadymadeCombinationsSet.Clear();
            foreach (LiniaModel.ReadymadeCombination combination in _ReadymadeCombinationsSet) {
                TheReadymadeCombinationsSet.Add(combination);
            }
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }

        private void selectReadymadeCombinationWindow_Loaded(object sender, RoutedEventArgs e) {
            readymadeCombinationViewSource =
                    ((System.Windows.Data.CollectionViewSource)(this.FindResource("readymadeCombinationViewSource")));
            // The grid is bound only here, on load. The new and delete handlers use this view
            // source and rely on it having been set.
            readymadeCombinationViewSource.Source = _ReadymadeCombinationsSet;

            // With an empty list there is nothing to delete, so the button starts disabled.
            if (readymadeCombinationDataGrid.Items.Count == 0) {
                DelCombinationBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Normalises the box to four decimals, so "1.5" becomes "1.5000". Unparsable text blanks
        /// the box, and since a failed TryParse leaves tmpval at 0, the selected combination's
        /// factor is set to 0.
        /// </summary>
        private void FactorTB_LostFocus(object sender, System.Windows.RoutedEventArgs e) {
            float tmpval;
            if (float.TryParse((sender as TextBox).Text, out tmpval)) {
                (sender as TextBox).Text = tmpval.ToString("F4");
            } else {
                (sender as TextBox).Text = "";
            }

            if (readymadeCombinationDataGrid.SelectedItem == null) {
                return;
            }

            // Picks the factor to change from the sender's control name. These names must match
            // the text boxes' names. A name not listed here changes nothing.
            switch ((sender as TextBox).Name) {
            case "GenericFactorTB":
                (readymadeCombinationDataGrid.SelectedItem as LiniaModel.ReadymadeCombination).GenericFactor = tmpval;
                break;
            case "DeadFactorTB":
                (readymadeCombinationDataGrid.SelectedItem as LiniaModel.ReadymadeCombination).DeadFactor = tmpval;
                break;
            case "LiveFactorTB":
                (readymadeCombinationDataGrid.SelectedItem as LiniaModel.ReadymadeCombination).LiveFactor = tmpval;
                break;
            case "WindFactorTB":
                (readymadeCombinationDataGrid.SelectedItem as LiniaModel.ReadymadeCombination).WindFactor = tmpval;
                break;
            case "SeismFactorTB":
                (readymadeCombinationDataGrid.SelectedItem as LiniaModel.ReadymadeCombination).SeismFactor = tmpval;
                break;
            case "EarthPressureFactorTB":
                (readymadeCombinationDataGrid.SelectedItem as LiniaModel.ReadymadeCombination).EarthPressureFactor = tmpval;
                break;
            case "LiquidPressureFactorTB":
                (readymadeCombinationDataGrid.SelectedItem as LiniaModel.ReadymadeCombination).LiquidPressureFactor = tmpval;
                break;
            case "SettlementFactorTB":
                (readymadeCombinationDataGrid.SelectedItem as LiniaModel.ReadymadeCombination).SettlementFactor = tmpval;
                break;
            case "TemperatureFactorTB":
                (readymadeCombinationDataGrid.SelectedItem as LiniaModel.ReadymadeCombination).TemperatureFactor = tmpval;
                break;
            default:

                break;
            }
        }

        private void readymadeCombinationDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // When the selection is cleared, no item is added, so the boxes keep their last
            // values.
            if (e.AddedItems.Count == 0) {
                return;
            }
            // These values are not formatted to four decimals, so the text differs from the
            // normalised form until focus leaves a box.
            GenericFactorTB.Text = (e.AddedItems[0] as LiniaModel.ReadymadeCombination).GenericFactor.ToString();
            DeadFactorTB.Text = (e.AddedItems[0] as LiniaModel.ReadymadeCombination).DeadFactor.ToString();
            LiveFactorTB.Text = (e.AddedItems[0] as LiniaModel.ReadymadeCombination).LiveFactor.ToString();
            WindFactorTB.Text = (e.AddedItems[0] as LiniaModel.ReadymadeCombination).WindFactor.ToString();
            SeismFactorTB.Text = (e.AddedItems[0] as LiniaModel.ReadymadeCombination).SeismFactor.ToString();
            EarthPressureFactorTB.Text = (e.AddedItems[0] as LiniaModel.ReadymadeCombination).EarthPressureFactor.ToString();
            LiquidPressureFactorTB.Text = (e.AddedItems[0] as LiniaModel.ReadymadeCombination).LiquidPressureFactor.ToString();
            SettlementFactorTB.Text = (e.AddedItems[0] as LiniaModel.ReadymadeCombination).SettlementFactor.ToString();
            TemperatureFactorTB.Text = (e.AddedItems[0] as LiniaModel.ReadymadeCombination).TemperatureFactor.ToString();
        }

        private void NewCombinationBtn_Click(object sender, RoutedEventArgs e) {
            // Adds a combination with an empty name and all factors zero. Refresh is needed
            // because a plain List does not tell the view about additions.
            _ReadymadeCombinationsSet.Add(new LiniaModel.ReadymadeCombination("",0,0,0,0,0,0,0,0,0));
            readymadeCombinationViewSource.View.Refresh();

            // Selects the new last row. This raises SelectionChanged, which fills the factor boxes
            // with zeros.
            readymadeCombinationDataGrid.SelectedIndex = readymadeCombinationDataGrid.Items.Count - 1;

            DelCombinationBtn.IsEnabled = true;
        }

        private void DelCombinationBtn_Click(object sender, RoutedEventArgs e) {
            // The old index keeps the selection at the same position. For example, deleting row 1
            // of 3 selects the new row 1, while deleting row 2 of 3 (the last) selects row 1.
            int tmpidx = readymadeCombinationDataGrid.SelectedIndex;
            // With no selection this passes null, and the list is left unchanged.
            _ReadymadeCombinationsSet.Remove(readymadeCombinationDataGrid.SelectedItem as LiniaModel.ReadymadeCombination);
            readymadeCombinationViewSource.View.Refresh();
            if (readymadeCombinationDataGrid.Items.Count == 0) {
                DelCombinationBtn.IsEnabled = false;
            } else {
                if (tmpidx < readymadeCombinationDataGrid.Items.Count) {
                    readymadeCombinationDataGrid.SelectedIndex = tmpidx;
                } else {
                    readymadeCombinationDataGrid.SelectedIndex = readymadeCombinationDataGrid.Items.Count - 1;
                }
            }
        }
    }
}
