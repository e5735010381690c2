/*
 * Startup sets up the units and the drawers' colors first, then creates and shows the main window.
 */
using System.Windows;
using LiniaModel;

namespace Linia2D
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Units.Initialize();
            ModelDrawer.Colors = new DrawerColors();
            new MainWindow().Show();
        }
    }
}
