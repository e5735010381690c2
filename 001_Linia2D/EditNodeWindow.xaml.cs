/*
 * A dialog that edits a node's coordinates and its Dx, Dy and Gz restraints. X and Y hold the
 * edited coordinates and are parsed when their boxes lose focus; text that fails to parse is reset
 * to the last value. OK parses both boxes again, then gives the node only the coordinates and
 * restraint set that differ, and NodeChanged tells the caller whether any did.
 */
using System.Windows;
using LiniaModel;

namespace Linia2D
{
    /// <summary>
    /// Interaction logic for EditNodeWindow.xaml
    /// </summary>
    public partial class EditNodeWindow : Window
    {
        public Node OriginalNode;
        public bool NodeChanged;
        /// <summary>
        /// Edited coordinates, initialised from the node; OriginalNode is not touched until OK.
        /// </summary>
        float X, Y;

        public EditNodeWindow(Node aNode)
        {
            InitializeComponent();
            OriginalNode = aNode;
            X = aNode.X;
            Y = aNode.Y;
            XTB.Text = X.ToString();
            YTB.Text = Y.ToString();
            UnitsX.Content = Model.CurModel.InputUnits.LengthUnit.ShortName;
            UnitsY.Content = Model.CurModel.InputUnits.LengthUnit.ShortName;
            DxCB.IsChecked = aNode.Restr.HasFlag(DOF.Dx);
            DyCB.IsChecked = aNode.Restr.HasFlag(DOF.Dy);
            GzCB.IsChecked = aNode.Restr.HasFlag(DOF.Gz);
        }

        private void XTB_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            if (XTB.Text != X.ToString() && float.TryParse(XTB.Text, out val)) // untouched text keeps the exact value
                X = val;
            XTB.Text = X.ToString();
        }

        private void YTB_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            if (YTB.Text != Y.ToString() && float.TryParse(YTB.Text, out val)) // untouched text keeps the exact value
                Y = val;
            YTB.Text = Y.ToString();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            XTB_LostFocus(sender, e);
            YTB_LostFocus(sender, e);
            if (OriginalNode.X != X)
            {
                OriginalNode.X = X;
                NodeChanged = true;
            }

            if (OriginalNode.Y != Y)
            {
                OriginalNode.Y = Y;
                NodeChanged = true;
            }

            // Each ticked box adds its flag. With Dx and Gz ticked the set is Dx | Gz, and with
            // none ticked it is None, which frees the node.
            DOF restr = (DxCB.IsChecked == true ? DOF.Dx : DOF.None) | (DyCB.IsChecked == true ? DOF.Dy : DOF.None) | (GzCB.IsChecked == true ? DOF.Gz : DOF.None);
            if (OriginalNode.Restr != restr)
            {
                OriginalNode.Restr = restr;
                NodeChanged = true;
            }

            DialogResult = true;
        }
    }
}
