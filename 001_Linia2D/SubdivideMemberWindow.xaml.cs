/*
 * Lets the user split a member into parts. A MemberDivider built from the member's length holds
 * the parts, and the data grid shows them through the memberPartViewSource resource. The
 * parts-count box sets how many parts there are. OK and Cancel only set DialogResult, and the
 * caller reads aMemberDivider afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LiniaModel;

namespace Linia2D
{
    /// <summary>
    /// Логика взаимодействия для SubdivideMemberWindow.xaml
    /// </summary>
    public partial class SubdivideMemberWindow : Window
    {
        int _MemberNumber;
        public MemberDivider aMemberDivider; 

        public SubdivideMemberWindow(Member aMember)
        {
            InitializeComponent();
            Style RightAlignedCellStyle = new Style();
            RightAlignedCellStyle.Setters.Add(new Setter(DataGridCell.HorizontalContentAlignmentProperty, HorizontalAlignment.Right));
            // Cells in column 1 are right-aligned, and the header of column 2 gets the input
            // length unit's short name appended in brackets.
            memberPartDataGrid.Columns[1].CellStyle = RightAlignedCellStyle;
            _MemberNumber = aMember.MemberNumber;
            aMemberDivider = new MemberDivider(aMember.Length);
            labelLengthUnit.Content = Model.CurModel.InputUnits.LengthUnit.ShortName;
            DataGridColumn columnLength = memberPartDataGrid.Columns[2];
            columnLength.Header = columnLength.Header + " (" + Model.CurModel.InputUnits.LengthUnit.ShortName + ")";
        }

        CollectionViewSource memberPartViewSource;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title += _MemberNumber.ToString();
            LengthTB.Text = aMemberDivider.Length.ToString("F3");
            PartsTB.Text = "2";
            memberPartViewSource = ((CollectionViewSource)(this.FindResource("memberPartViewSource")));
            memberPartViewSource.Source = aMemberDivider.MemberParts;
            
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void PartsTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            int val;
            // Only integers above 1 are accepted. Anything else, such as "1" or empty text, resets
            // the box to "2", which raises this handler again and applies two parts. The null
            // check covers calls that arrive before the divider exists.
            if (int.TryParse(PartsTB.Text, out val) && aMemberDivider != null && val > 1)
            {
                aMemberDivider.Count = val;
                memberPartViewSource.View.Refresh();
            }
            else
                PartsTB.Text = "2";
        }

        private void memberPartDataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // The divider's LengthsChanged flag is read and cleared here, so the grid is refreshed
            // once after lengths change rather than on every cell move.
            if (aMemberDivider.LengthsChanged)
            {
                memberPartViewSource.View.Refresh();
                aMemberDivider.LengthsChanged = false;
            }
        }

    }
}
