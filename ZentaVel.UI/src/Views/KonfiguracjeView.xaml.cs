/*
 * Keeps the injected AppConfig and offers one handler that asks the hosting MainWindow to show the
 * dashboard again; nothing happens outside a MainWindow.
 */
using System.Windows;
using System.Windows.Controls;
using ZentaVel.Core.Models;

namespace ZentaVel.UI.Views
{
    public partial class KonfiguracjeView : UserControl
    {
        private readonly AppConfig _config;

        public KonfiguracjeView(AppConfig config)
        {
            _config = config;
            InitializeComponent();
        }

        private void BackToDashboard_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = Window.GetWindow(this) as MainWindow;
            mainWindow?.NavigateToDashboard();
        }
    }
}
