/*
 * Code-behind for the chart view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace TelmeRo.Views
{
    public partial class ChartUserControl : UserControl
    {
        public ChartUserControl()
        {
            InitializeComponent();
        }
    }
}
