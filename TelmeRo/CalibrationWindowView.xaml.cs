/*
 * Code-behind for the calibration window. It takes the shared calibration view model from the
 * application resources, turns on its status messages, runs its setup, and forwards the zero and
 * reset buttons to it. Closing the window clears the sensor model's calibrating flag.
 */
using System.Windows;
using TelmeRo.ViewModels;

namespace TelmeRo
{
    public partial class CalibrationWindowView : Window
    {
        private readonly CalibrationWindowViewModel _calibrationWindowViewModel;

        public CalibrationWindowView()
        {
            InitializeComponent();

            _calibrationWindowViewModel = (CalibrationWindowViewModel)Application.Current.Resources["CalibrationWindowViewModel"];
            _calibrationWindowViewModel.ActivateStatusMessageEvent();
            _calibrationWindowViewModel.Setup();
        }

        private void ZeroButton_Click(object sender, RoutedEventArgs e)
        {
            _calibrationWindowViewModel.SetZeroDifferentialPressureSignal();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            _calibrationWindowViewModel.Reset();
        }

        private void CalibrationWindowView_Closed(object sender, EventArgs e)
        {
            // Runs on every close, so calibration mode ends however the window is dismissed.
            _calibrationWindowViewModel.SensorDataModel.IsCalibrating = false;
        }
    }
}
