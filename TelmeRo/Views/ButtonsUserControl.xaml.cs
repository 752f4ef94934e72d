/*
 * Code-behind for the buttons panel; once the panel is loaded, it binds F8 on its window to the
 * calibrate command stored in the panel's resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelmeRo.Views
{
    public partial class ButtonsUserControl : UserControl
    {
        public ButtonsUserControl()
        {
            InitializeComponent();
        }

        // F8 calibrates anywhere in the window that holds the buttons
        private void ButtonsUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this)?.InputBindings.Add(
                new KeyBinding((ICommand)Resources["CalibrateButtonCommand"], Key.F8, ModifierKeys.None));
        }
    }
}
