/*
 * Bindable text for the calibration window. It mirrors the values of a CalibrationConfiguration as
 * formatted strings and pushes edits back through the configuration's setters, which write the
 * file. It also shows operator guidance taken from status messages. UpdateDisplayAndFileData is
 * the single path that copies stored values into the text properties; the constructor and Reset
 * both use it, and each pass writes the file again. Status messages arrive only after
 * ActivateStatusMessageEvent is called, and they stop changing the guidance once
 * CalibrationComplete is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using TelmeRo.Messages;

namespace TelmeRo.Configuration
{
    /// <summary>
    /// Contains the calibration data and methods to update the UI
    /// </summary>
    public class CalibrationText : ObservableRecipient, INotifyPropertyChanged
    {
        /// <summary>
        /// Setting CalibrationComplete to true freezes the guidance text against any later status
        /// messages.
        /// </summary>
        public bool CalibrationComplete { get; set; }
        public bool CalibrationSuccess { get; set; }
        private const int NCAL = 2; // Two sets of points are used to calibrate
        /// <summary>
        /// Holds two entries per calibration point, four in all with NCAL = 2, and each starts as
        /// "0.00".
        /// </summary>
        ObservableCollection<string> _sensorSignalDataText;
        private CalibrationConfiguration _calConfig;

        public CalibrationText(CalibrationConfiguration calConfig)
        {
            CalibrationComplete = false;

            _calConfig = calConfig;
            // This runs before the status fields below are set, so any "Calibration not saved."
            // message it produces is replaced by the start instruction.
            UpdateDisplayAndFileData();

            // Initialize calibration status
            _calRepStatus1Text = "Start";
            _calRepStatus2Text = "---";
            // These lines assign the backing fields directly, so they raise no change notification
            // while the object is being built.
            _calActionText = "Start low volume case now";

            // Initialize sensor signal text
            _sensorSignalDataText = new ObservableCollection<string>();
            for (int isens = 0; isens < NCAL; isens++)
            {
                _sensorSignalDataText.Add(string.Format("{0:0.00}", 0));
                _sensorSignalDataText.Add(string.Format("{0:0.00}", 0));
            }
        }

        public void Reset()
        {
            // Restores the defaults in the shared calData; the update below then formats them and,
            // through the setters, writes them to the file.
            _calConfig.calData.Reset();
            UpdateDisplayAndFileData();
        }

        public void UpdateDisplayAndFileData()
        {
            // An exception from any of the six setters below, whether from parsing or writing,
            // lands in the catch. Assignments after the failing one are skipped.
            try
            {
                // Each assignment runs its property setter, which parses the text again and saves,
                // so the stored value becomes the rounded one. Case volumes use two decimals and
                // slopes use three; for example, 12.345 is shown as "12.35" and 12.35 is written
                // back. A stored case volume outside the accepted range is replaced by 10.0.
                CaseVolume1DataText_grH2O = string.Format("{0:0.00}", _calConfig?.calData.caseVolume1FileDataGrH2o);
                CaseVolume2DataText_grH2O = string.Format("{0:0.00}", _calConfig?.calData.caseVolume2FileDataGrH2o);
                ApparatusVolume1Text_grH2O = string.Format("{0:0.00}", _calConfig?.calData.ApparatusVolume1FileDataGrH2o);
                ApparatusVolume2Text_grH2O = string.Format("{0:0.00}", _calConfig?.calData.ApparatusVolume2FileDataGrH2o);
                Sensor1SlopeText_kPa = string.Format("{0:0.000}", _calConfig?.calData.Sensor1SlopeFileDataKpa);
                Sensor2SlopeText_kPa = string.Format("{0:0.000}", _calConfig?.calData.Sensor2SlopeFileDataKpa);
            }
            catch (Exception)
            {
                // The calibration file could not be written
                CalActionText = "Calibration not saved.";
                CalActionTextForeground = "Red";
            }
        }

        #region Case Volumes
        private string _caseVolume1DataString_grH2O = "---";
        public Brush ResultBrush
        {
            get { return _resultBrush; }
            set { _resultBrush = value; OnPropertyChanged("ResultBrush"); }
        }

        private Brush _resultBrush = Brushes.Blue;

        public string ApparatusVolume1Text_grH2O
        {
            get { return _apparatusVolume1String_grH2O; }
            set 
            { 
                _apparatusVolume1String_grH2O = value; 
                _calConfig.ApparatusVolume1_grH2O = Convert.ToDouble(_apparatusVolume1String_grH2O);
                OnPropertyChanged("ApparatusVolume1Text_grH2O");
            }
        }


        public string ApparatusVolume2Text_grH2O
        {
            get { return _apparatusVolume2String_grH2O; }
            set
            {
                _apparatusVolume2String_grH2O = value;
                _calConfig.ApparatusVolume2_grH2O = System.Convert.ToDouble(_apparatusVolume2String_grH2O);
                OnPropertyChanged("ApparatusVolume2Text_grH2O");
            }
        }


        public string Sensor1SlopeText_kPa
        {
            get { return _sensor1SlopeString_kPa; }
            set
            {
                _sensor1SlopeString_kPa = value;
                _calConfig.Sensor1Slope_kPa = Convert.ToDouble(_sensor1SlopeString_kPa);
                OnPropertyChanged("Sensor1SlopeText_kPa");
            }
        }

        public string Sensor2SlopeText_kPa
        {
            get { return _sensor2SlopeString_kPa; }
            set
            {
                _sensor2SlopeString_kPa = value;
                _calConfig.Sensor2Slope_kPa = Convert.ToDouble(_sensor2SlopeString_kPa);
                OnPropertyChanged("Sensor2SlopeText_kPa");
            }
        }
   


        private string _apparatusVolume1String_grH2O = "---";
        private string _apparatusVolume2String_grH2O = "---";



        private string _sensor1SlopeString_kPa = "---";
        private string _sensor2SlopeString_kPa = "---";





        /// <summary>
        /// Case volumes property.  The case volumes are specific to the production jig that loads
        /// the cases into the test manifold.  They need to be calibrated for each INM.
        /// Expect to find this data in a yaml file stored in the collectable_data directory.
        /// </summary>
        /// 
        public string CaseVolume1DataText_grH2O
        {
            get { return _caseVolume1DataString_grH2O; }
            set
            {
                // Accepts values strictly between 0 and Constants.MAX_CASE_VOLUME_GRH2O. Example:
                // "12.5" is stored as 12.5 and shown as typed, while "0", "-3" or "abc" blank the
                // text and store 10.0.
                double valueData;
                // caseVolumeData is the typed string that is entered manually before the calibration is begun.
                if (double.TryParse(value, out valueData) && valueData > 0.0 && valueData < Constants.MAX_CASE_VOLUME_GRH2O)
                {
                    _caseVolume1DataString_grH2O = value;
                    _calConfig.CaseVolumes1_grH2O = valueData;
                    OnPropertyChanged("CaseVolume1DataText_grH2O");
                }
                else
                {
                    // If value is unreadable or out of bounds just set to default
                    _caseVolume1DataString_grH2O = "";
                    // The fallback of 10.0 is saved while the text shows empty, so the display and
                    // the stored value differ until the next valid entry.
                    _calConfig.CaseVolumes1_grH2O = 10.0;
                    OnPropertyChanged("CaseVolume1DataText_grH2O");
                }
            }
        }


        private string _caseVolume2DataString_grH2O = "---";
        public string CaseVolume2DataText_grH2O
        {
            get { return _caseVolume2DataString_grH2O; }
            set
            {
                // Uses the same range rule and 10.0 fallback as case volume 1.
                double valueData;
                // caseVolumeData is the typed string that is entered manually before the calibration is begun.
                if (double.TryParse(value, out valueData) && valueData > 0.0 && valueData < Constants.MAX_CASE_VOLUME_GRH2O)
                {
                    _caseVolume2DataString_grH2O = value;
                    _calConfig.CaseVolumes2_grH2O = valueData;
                    OnPropertyChanged("CaseVolume2DataText_grH2O");
                }
                else
                {
                    // If value is unreadable or out of bounds just set to default
                    _caseVolume2DataString_grH2O = "";
                    _calConfig.CaseVolumes2_grH2O = 10.0;
                    OnPropertyChanged("CaseVolume2DataText_grH2O");
                }
            }
        }

        #endregion

        #region Cal Status
        private string _calRepStatus1Text = "---";
        private string _calRepStatus2Text = "---";
        private string _calActionText = "---";
        /// <summary>
        /// Color names are kept as strings such as "Red" or "Green", not as brushes.
        /// </summary>
        private string _calActionTextForeground = "DarkBlue";

        /// <summary>
        /// Calibration status for case volume 1
        /// </summary>
        public string CalRepStatus1Text
        {
            get { return _calRepStatus1Text; }
            set { _calRepStatus1Text = value; OnPropertyChanged("CalRepStatus1Text"); }
        }

        /// <summary>
        /// Calibration status for case volume 2
        /// </summary>
        public string CalRepStatus2Text
        {
            get { return _calRepStatus2Text; }
            set { _calRepStatus2Text = value; OnPropertyChanged("CalRepStatus2Text"); }
        }


        /// <summary>
        /// Operation guidance to the operator
        /// </summary>
        public string CalActionText
        {
            get { return _calActionText; }
            set { _calActionText = value; OnPropertyChanged("CalActionText"); }
        }

        /// <summary>
        /// The color of the operation guidance text is set in code
        /// </summary>
        public string CalActionTextForeground
        {
            get { return _calActionTextForeground; }
            set { _calActionTextForeground = value; OnPropertyChanged("CalActionTextForeground"); }
        }

        #endregion


        #region Status Messages
    
        /// <summary>
        /// Register the message to receive data from pressure
        /// </summary>
        public void ActivateStatusMessageEvent()
        {
            Messenger.Register<CalibrationText, StatusMessages>(this, (rec, mes) =>
            {
                rec.ReceiveStatusMessage(mes);
            });
        }

        /// <summary>
        /// Receive the message and update the text on the UI front panel
        /// </summary>
        /// <param name="message"></param>
        public void ReceiveStatusMessage(StatusMessages message)
        {
            // Once CalibrationComplete is true, messages are ignored and the last guidance stays
            // on screen.
            if (!CalibrationComplete)
            {
                // string.Compare here is case-sensitive. "Go" turns the text green, "Wait" red and
                // "Meas" purple; anything else, such as "go", is blue. The message text itself
                // then becomes the guidance.
                if (string.Compare(message.Message.Text, "Go") == 0)
                {
                    CalActionTextForeground = "Green";
                }
                else if (string.Compare(message.Message.Text, "Wait") == 0)
                {
                    CalActionTextForeground = "Red";
                }
                else if (string.Compare(message.Message.Text, "Meas") == 0)
                {
                    CalActionTextForeground = "Purple";
                }
                else
                {
                    CalActionTextForeground = "Blue";
                }
                CalActionText = message.Message.Text;
            }
        }

        #endregion

        #region Sensor Signals
        /// <summary>
        /// Sensor signals get collected byte pressure and posted to UI
        /// </summary>
        public ObservableCollection<string> SensorSignalDataText
        {
            get
            {
                return _sensorSignalDataText;
            }
            set
            {
                // Swapping the list raises no PropertyChanged; changes to items inside the list
                // are reported by ObservableCollection itself.
                _sensorSignalDataText = value;
            }
        }

        #endregion
    }
}
