/*
 * Connects the shared CaseVolumeModel to a CaseVolumeDataText and to the file export. The
 * constructor takes the model, configuration, user parameters and export service from the
 * application resources and installs SetCaseVolumeData as the model's update handler. Each update
 * copies stored volumes into the cells, grows the grid by NUM_ROWS when the last slot is reached,
 * refreshes the statistics and rewrites the data file.
 */
using TelmeRo.Services;
using Configuration = TelmeRo.Configuration;
using TelmeRo.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace TelmeRo.ViewModels
{
    public class CaseVolumeDataViewModel
    {
        public const int NUM_ROWS = 10;
        
        private CaseVolumeDataText _caseVolumeDataText;
        private CaseVolumeModel _caseVolumeModel;

        public delegate void CaseVolumeNewColumnHandler();
        /// <summary>
        /// Invoked after rows are added, so a subscriber can extend its own layout to match the new
        /// MaxDataCount.
        /// </summary>
        public CaseVolumeNewColumnHandler Handler;

        public CaseVolumeDataText CaseVolumeDataText
        {
            get { return _caseVolumeDataText; }
            set { _caseVolumeDataText = value; }
        }
        public CaseVolumeModel CaseVolumeModel { 
            get { return _caseVolumeModel; } 
            set { _caseVolumeModel = value; } 
        }

        public Configuration.CalibrationConfiguration CalibrationConfiguration { get; set; }

        public ICaseVolumeExportService CaseVolumeExportService { get; set; }
        public UserParametersViewModel UserParametersViewModel { get; set; }

        public CaseVolumeDataViewModel() 
        {
            _caseVolumeDataText = new CaseVolumeDataText();

            CalibrationConfiguration = (Configuration.CalibrationConfiguration)System.Windows.Application.Current.Resources["CalibrationConfiguration"];
            _caseVolumeModel = (CaseVolumeModel)System.Windows.Application.Current.Resources["CaseVolumeModel"];
            _caseVolumeModel.SetCalibrationConfiguration(CalibrationConfiguration);
            // From here on the model calls SetCaseVolumeData each time it updates.
            _caseVolumeModel.Handler = new CaseVolumeModel.CaseVolumeUpdateHandler(SetCaseVolumeData);

               this.UserParametersViewModel = (UserParametersViewModel)System.Windows.Application.Current.Resources["UserParametersViewModel"];

               CaseVolumeExportService = (ICaseVolumeExportService)System.Windows.Application.Current.Resources["CaseVolumeExportService"];

        }

        public void SetCaseVolumeData()
        {

            // Volumes fill slots 0 to count-1, so the next slot to receive status text is the
            // count itself.
            _caseVolumeDataText.CurrentDataIndex = _caseVolumeModel.CaseVolumeDataList.Count;

            // Grows when the next slot is the last one: with 10 slots and 9 stored volumes the
            // index is 9, so the grid becomes 20 slots and Handler fires.
            if (_caseVolumeDataText.CurrentDataIndex == (_caseVolumeDataText.MaxDataCount - 1))
            {
                _caseVolumeDataText.MaxDataCount += NUM_ROWS;
                CaseVolumeDataText.AddColumn(NUM_ROWS);
                Handler?.Invoke();
            }

            for (int i = 0; i < _caseVolumeDataText.CurrentDataIndex; i++)
            {
                _caseVolumeDataText.CaseVolumeDataTextCollection[i] = string.Format("{0:0.00}", _caseVolumeModel.CaseVolumeDataList[i]);
            }
            // Starts one past CurrentDataIndex, which leaves the in-progress slot's status text
            // and colour as they are while every later slot returns to "---" and DarkBlue.
            for (int i = _caseVolumeDataText.CurrentDataIndex + 1; i < _caseVolumeDataText.MaxDataCount; i++)
            {
                _caseVolumeDataText.CaseVolumeDataTextCollection[i] = "---";
                _caseVolumeDataText.CaseVolumeDataForeground[i] = "DarkBlue";
            }


            _caseVolumeDataText.CaseVolumeText = string.Format("{0:0.00}", _caseVolumeModel.CaseVolume_grH2O);
            _caseVolumeDataText.MeanText = string.Format("{0:0.00}", _caseVolumeModel.Mean_grH2O);
            _caseVolumeDataText.MedianText = string.Format("{0:0.00}", _caseVolumeModel.Median_grH2O);
            _caseVolumeDataText.StandardDeviationText = string.Format("{0:0.00}", _caseVolumeModel.StandardDeviation_grH2O);
            _caseVolumeDataText.MinVolumeText = string.Format("{0:0.00}", _caseVolumeModel.MinVolume_grH2O.volume_grH2O);
            _caseVolumeDataText.MaxVolumeText = string.Format("{0:0.00}", _caseVolumeModel.MaxVolume_grH2O.volume_grH2O);
            _caseVolumeDataText.ExtremeSpreadText = string.Format("{0:0.00}", _caseVolumeModel.ExtremeSpread_grH2O);

            // The data file is rewritten on every model update.
            this.WriteDataFile();
        }

        public void WriteDataFile()
        {
               // Passes the user's file name and parameter text along with this display text to
               // the export service.
               CaseVolumeExportService.WriteCaseVolumeDataFile(this.UserParametersViewModel.DataFileName, this.UserParametersViewModel.UserParametersText, this.CaseVolumeDataText);
        }
    }
}
