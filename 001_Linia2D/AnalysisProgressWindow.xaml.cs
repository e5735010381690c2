using System.Windows;
using System.Windows.Controls;

namespace Linia2D {
    /// <summary>
    /// Interaction logic for AnalysisProgressWindow.xaml
    /// </summary>
    public partial class AnalysisProgressWindow : Window {

        /// <summary>
        /// Only loads the content defined in XAML; no behaviour is added here.
        /// </summary>
        public AnalysisProgressWindow() {
            InitializeComponent();
        }

    }
}
