/*
 * Collects the application's shared view models from the application resource dictionary and wires
 * them to one MainModel, so the windows work against the same objects. The constructor reads each
 * view model by key, then builds MainModel around the case volume model and hands its sensor data
 * model to the calibration view model.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using TelmeRo.Models;
using TelmeRo.ViewModels;

namespace TelmeRo
{
    public class MainWindowViewModel : ObservableRecipient
    {
        public const string PATH_STRING_ROOT = @"C:\CaseVolumeData\";

        public MainModel MainModel { get; set; }
        public UserParametersViewModel UserParametersViewModel { get; set; }
        public UserParametersText UserParametersText { get; set; }

        public CaseVolumeDataViewModel CaseVolumeDataViewModel { get; set; }
        public CaseVolumeDataText CaseVolumeDataText { get; set; }

        public CalibrationWindowViewModel CalibrationWindowViewModel { get; set; }
        public CaseCountWindowViewModel CaseCountWindowViewModel { get; set; }
        public ChartViewModel ChartViewModel { get; set; }

        public MainWindowViewModel()
        {
            // Each key must already be in the application resources; a missing key makes the next
            // line's member access throw.
            UserParametersViewModel = (UserParametersViewModel)App.Current.Resources["UserParametersViewModel"];
            UserParametersText = UserParametersViewModel.UserParametersText;

            CaseVolumeDataViewModel = (CaseVolumeDataViewModel)App.Current.Resources["CaseVolumeDataViewModel"];
            CaseVolumeDataText = CaseVolumeDataViewModel.CaseVolumeDataText;

            CalibrationWindowViewModel = (CalibrationWindowViewModel)App.Current.Resources["CalibrationWindowViewModel"];
            CaseCountWindowViewModel = (CaseCountWindowViewModel)App.Current.Resources["CaseCountWindowViewModel"];
            ChartViewModel = (ChartViewModel)App.Current.Resources["ChartViewModel"];

            // Needs CaseVolumeDataViewModel loaded first, and must run before the calibration
            // assignment below reads MainModel.
            MainModel = new MainModel(CaseVolumeDataViewModel.CaseVolumeModel);
            CalibrationWindowViewModel.SensorDataModel = MainModel.SensorDataModel;

            
        }

        public event PropertyChangedEventHandler? PropertyChangedEvent;
        void NotifyPropertyChanged(string info)
        {
            PropertyChangedEvent?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
