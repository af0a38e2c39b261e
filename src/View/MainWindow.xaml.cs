/*
 * Main window code-behind: the constructor builds the controls, hands the window to a new
 * MainWindowVM, then restores the data grid column order and widths from settings; closing writes
 * the same layout back under the matching setting names.
 */
using SmartProtocol.Base;
using SmartProtocol.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace SmartProtocol.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The view model is created after InitializeComponent because its constructor writes
            // directly to named controls.
            this.DataContext = new MainWindowVM(this);
            UIHelpers.LoadDataGridView(dgRouteData, Properties.Settings.Default.RouteDataColumnOrders, Properties.Settings.Default.RouteDataColumnWidths);
        }

        private void itmExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UIHelpers.SaveDataGridView(dgRouteData, "RouteDataColumnOrders", "RouteDataColumnWidths");
        }
    }
}
