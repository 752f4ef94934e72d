/*
 * Opens the calibration and case count windows as modeless windows with Show, so the caller is not
 * blocked. Before the calibration window opens, the shared calibration view model's sensor model
 * is flagged as calibrating. That view model is fetched from the application resources under its
 * type name, so it must be registered there first or the cast fails.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using TelmeRo.ViewModels;
using System.Windows;
using Application = System.Windows.Application;

namespace TelmeRo.Services
{
    public class DialogService: IDialogService
    {
        public void ShowCalibrationWindow()
        {
            CalibrationWindowViewModel calibrationWindowViewModel = 
                (CalibrationWindowViewModel)Application.Current.Resources
                [nameof(CalibrationWindowViewModel)];

            calibrationWindowViewModel.SensorDataModel.IsCalibrating = true;

            var calibrationWindow = new CalibrationWindowView();
            calibrationWindow.Show();
        }

        public void ShowCaseCountWindow()
        {
            var caseCountWindow = new CaseCountWindowView();
            caseCountWindow.Show();
        }
    }
}
