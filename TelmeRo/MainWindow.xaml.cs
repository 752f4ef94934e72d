/*
 * Creates the window's view model before loading the XAML, then titles the window with the program
 * name and assembly version. Closing the window shuts down the whole application.
 */
using System.ComponentModel;
using System.Windows;

namespace TelmeRo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window
    {
        public MainWindowViewModel MainWindowViewModel { get; set; }


        public MainWindow()
        {
            // The view model exists before InitializeComponent runs.
            MainWindowViewModel = new();
            InitializeComponent();

            try
            {
                int fieldWidth = 3;
                this.Title = "TelmeRo " + GetRunningVersion().ToString(fieldWidth);
            }
            catch (Exception)
            {

            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        private Version GetRunningVersion()
        {
            return typeof(MainWindow).Assembly.GetName().Version;
        }

    }
}
