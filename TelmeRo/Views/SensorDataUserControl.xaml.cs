/*
 * Code-behind for the sensor data view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace TelmeRo.Views
{
    public partial class SensorDataUserControl : UserControl
    {
        public SensorDataUserControl()
        {
            InitializeComponent();
        }
    }
}
