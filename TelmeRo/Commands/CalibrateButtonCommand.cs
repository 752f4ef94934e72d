/*
 * Opens the calibration window through the inherited dialog service. It is always enabled and
 * ignores its parameter, so every binding that invokes it behaves the same way.
 */
using TelmeRo.Services;
using TelmeRo.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace TelmeRo.Commands
{
    /// <summary>
    /// This an ICommand implemention of a calibration event.  When the F8 key
    /// is pressed this fires off a calibration dialog.
    /// </summary>
    public class CalibrateButtonCommand : ButtonCommandsBase
    {
        public CalibrateButtonCommand()
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            DialogService.ShowCalibrationWindow();
        }
    }
}
