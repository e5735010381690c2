/*
 * Modal WPF dialog that lists the current model's nodes in a grid so the user can pick one, and,
 * when allowed, add, edit or delete nodes. The constructor stores the node to preselect and adds
 * the length unit to the coordinate column headers. Loaded then binds the grid to
 * Model.CurModel.Struct.Nodes through the "nodeViewSource" resource and applies that selection.
 * OK, or a double-click, copies the selected row into NodeSelected and closes with DialogResult
 * true. NodesChanged tells the caller whether any edit, addition or deletion touched the model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using LiniaModel;

namespace Linia2D
{
    /// <summary>
    /// Interaction logic for NodeSelectInGridWindow.xaml
    /// </summary>
    public partial class NodeSelectInGridWindow : Window
    {
        /// <summary>
        /// Node to be returned
        /// </summary>
        public Node NodeSelected;
        /// <summary>
        /// Assigned only in Loaded, and the edit, new and delete handlers call View.Refresh on it,
        /// so they depend on Loaded having run first.
        /// </summary>
        private System.Windows.Data.CollectionViewSource nodeViewSource;

        public bool NodesChanged;

        public NodeSelectInGridWindow(Node aNode, bool CanEditNodes)
        {
            InitializeComponent();

            if (aNode != null)
            {
                NodeSelected = aNode; // selected once the grid holds the nodes
            }
            else
            {
                NodesDataGrid.SelectedIndex = -1;
            }
            if (!CanEditNodes)
            {
                EditNodeButton.Visibility = System.Windows.Visibility.Hidden;
                NewNodeButton.Visibility = System.Windows.Visibility.Hidden;
                DelNodeButton.Visibility = System.Windows.Visibility.Hidden;
            }
            // Columns 1 and 2 are taken as the x and y coordinates, and their XAML headers must be
            // plain strings for the cast to work; for example, a header "X" with unit short name
            // "m" becomes "X (m)".
            DataGridColumn xCol = NodesDataGrid.Columns[1];
            String xColHeader = (String)xCol.Header;
            xCol.Header = xColHeader + " (" + Model.CurModel.InputUnits.LengthUnit.ShortName + ")";
            DataGridColumn yCol = NodesDataGrid.Columns[2];
            String yColHeader = (String)yCol.Header;
            yCol.Header = yColHeader + " (" + Model.CurModel.InputUnits.LengthUnit.ShortName + ")";

        }

        private void NodeSelectInWindows_Loaded(object sender, RoutedEventArgs e)
        {
            nodeViewSource = ((System.Windows.Data.CollectionViewSource)(this.FindResource("nodeViewSource")));
            nodeViewSource.Source = Model.CurModel.Struct.Nodes;
            // When the constructor got a null node, NodeSelected is null here and no row ends up
            // selected.
            NodesDataGrid.SelectedItem = NodeSelected;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected the dialog stays open and NodeSelected is left null.
            NodeSelected = (Node)NodesDataGrid.SelectedItem;
            if (NodeSelected == null)
            {
                MessageBox.Show("A Node must be selected", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            this.DialogResult = true;


        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void NodesDataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left double-click on the grid works like OK, including the error message when no
            // row is selected.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
                OkBtn_Click(sender, new RoutedEventArgs());
        }

        private void EditNodeButton_Click(object sender, RoutedEventArgs e)
        {
            Node myNode = (Node)NodesDataGrid.SelectedItem;
            EditNodeWindow editNodeWindow = new EditNodeWindow(myNode);
            editNodeWindow.Owner = this;
            Boolean? bresult = editNodeWindow.ShowDialog();
            if (bresult == true && editNodeWindow.NodeChanged)
            {
                // The grid is refreshed and NodesChanged set only when the editor closed with OK
                // and also reports a change.
                nodeViewSource.View.Refresh();
                NodesChanged = true;
            }
        }

        private void NewNodeButton_Click(object sender, RoutedEventArgs e)
        {
            // The node at (0, 0) becomes part of the structure only if the editor returns true, so
            // a cancelled new node is simply discarded.
            Node myNode = new Node(0, 0);
            EditNodeWindow editNodeWindow = new EditNodeWindow(myNode);
            editNodeWindow.Owner = this;
            Boolean? bresult = editNodeWindow.ShowDialog();
            if (bresult == true)
            {
                NodesChanged = true;

                Model.CurModel.Struct.AddNode(myNode);
                nodeViewSource.View.Refresh();
                // OK is enabled only while the structure holds at least one node.
                OkBtn.IsEnabled = Model.CurModel.Struct.Nodes.Count > 0;
                NodesDataGrid.SelectedItem = myNode;
            }
        }

        private void DelNodeButton_Click(object sender, RoutedEventArgs e)
        {
            if (NodesDataGrid.SelectedItem != null)
            {
                List<Node> delNode = new List<Node>();
                delNode.Add((Node)NodesDataGrid.SelectedItem);
                // Deletion is handed to the model through DeleteNodes with a one-element list,
                // instead of removing the node from the bound collection here.
                Model.CurModel.DeleteNodes(delNode);
                NodesChanged = true;
                nodeViewSource.View.Refresh();
                OkBtn.IsEnabled = Model.CurModel.Struct.Nodes.Count > 0;
            }
        }
    }
}
