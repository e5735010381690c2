using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using LiniaModel;

namespace Linia2D
{
    /// <summary>
    /// The main window: the one place where the program's parts are joined.
    /// </summary>
    public partial class MainWindow : Window
    {
        private Model TheModel;
        private string FileName;

        public MainWindow()
        {
            InitializeComponent();
            NewModel();
        }

        private Canvas CurCanvas
        {
            get { return (Canvas)((TabItem)ViewsTC.SelectedItem).Content; }
        }

        private void NewModel()
        {
            TheModel = new Model(StructurePB, LoadsPB, DisplacementsPB, AxialForcesPB, ShearForcesPB, MomentsPB);
            FileName = null;
            ModelLoaded();
        }

        private void ModelLoaded()
        {
            foreach (TabItem ti in ViewsTC.Items)
                ((Canvas)ti.Content).Background = ModelDrawer.Colors.CanvasBackgroundPen;
            Title = "Linia2D - " + (FileName == null ? "Untitled" : Path.GetFileName(FileName));
            if (IsLoaded)
                TheModel.SetFrontView(CurCanvas);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TheModel.SetFrontView(CurCanvas);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsLoaded)
            {
                UpdateLayout();
                TheModel.SetFrontView(CurCanvas);
            }
        }

        private void ViewsTC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source == ViewsTC && IsLoaded)
                Dispatcher.BeginInvoke(new Action(() => TheModel.SetFrontView(CurCanvas)), DispatcherPriority.Loaded);
        }

        private void NewMI_Click(object sender, RoutedEventArgs e)
        {
            NewModel();
        }

        private void OpenMI_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Linia2D models (*.xml)|*.xml|All files (*.*)|*.*";
            if (dlg.ShowDialog(this) != true)
                return;
            try
            {
                XElement XMLModel = XElement.Load(dlg.FileName);
                TheModel = new Model(XMLModel, StructurePB, LoadsPB, DisplacementsPB, AxialForcesPB, ShearForcesPB, MomentsPB);
                FileName = dlg.FileName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                NewModel();
                return;
            }
            ModelLoaded();
        }

        private void SaveMI_Click(object sender, RoutedEventArgs e)
        {
            if (FileName == null)
                SaveAsMI_Click(sender, e);
            else
                TheModel.GetAsXML().Save(FileName);
        }

        private void SaveAsMI_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Linia2D models (*.xml)|*.xml";
            dlg.DefaultExt = ".xml";
            if (dlg.ShowDialog(this) != true)
                return;
            FileName = dlg.FileName;
            TheModel.GetAsXML().Save(FileName);
            Title = "Linia2D - " + Path.GetFileName(FileName);
        }

        private void ExitMI_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
