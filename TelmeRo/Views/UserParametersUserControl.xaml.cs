/*
 * Code-behind for the user parameters view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace TelmeRo.Views
{
    public partial class UserParametersUserControl : UserControl
    {
        public UserParametersUserControl()
        {
            InitializeComponent();
        }
    }
}
