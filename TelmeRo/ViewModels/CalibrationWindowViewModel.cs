/*
 * Runs a calibration of two differential pressure sensors over two cases of three reps each, and
 * fills the CalibrationText the window shows. The shared models come from the application
 * resources at construction. Each call to UpdateCalibrationData records one rep from the sensor
 * data model and then advances _repCount, then _caseCount. UpdateDifferentialPressureData shows
 * the live signals and rep status for whatever the counters hold when it is called. After the
 * sixth rep the case signals are averaged and each sensor's CalibrationModel computes its
 * parameters. On success the apparatus volume is written to the shared CaseVolumeModel; Setup or
 * Reset rewinds the counters for a new run.
 */
using TelmeRo.Configuration;
using TelmeRo.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System;

namespace TelmeRo.ViewModels
{
    public class CalibrationWindowViewModel
    {
        /// <summary>
        /// Each case is measured NUM_REPS times, so a full calibration takes NUM_REPS * NUM_CASES =
        /// 6 calls to UpdateCalibrationData.
        /// </summary>
        private const int NUM_REPS = 3;
        private const int NUM_CASES = 2;

        private CaseVolumeDataViewModel _caseVolumeDataViewModel;
        private CaseVolumeModel _caseVolumeModel;
        private SensorDataModel _sensorDataModel;
        /// <summary>
        /// One model per sensor holds the zero signal and the running sum, later the mean, of each
        /// case's signal; index 0 of the sensor data lists feeds sensor 1 and index 1 feeds sensor
        /// 2.
        /// </summary>
        private CalibrationModel _sensor1CalibrationModel { get; set; }
        private CalibrationModel _sensor2CalibrationModel { get; set; }
        public CalibrationConfiguration CalibrationConfiguration { get; set; }
        public CalibrationText CalibrationText { get; set; }

        public SensorDataModel SensorDataModel
        {
            get { return _sensorDataModel; }
            set { _sensorDataModel = value; }
        }

        /// <summary>
        /// _repCount runs from 0 to NUM_REPS-1 within a case; _caseCount runs from 0 to NUM_CASES,
        /// and the value NUM_CASES means the calibration has finished.
        /// </summary>
        private int _repCount { get; set; }
        private int _caseCount { get; set; }

        /// <summary>
        /// The shared instances are read straight from Application.Current.Resources and
        /// dereferenced, so those resources must be registered before this view model is built.
        /// </summary>
        public CalibrationWindowViewModel()
        {
            _caseVolumeDataViewModel = (CaseVolumeDataViewModel)System.Windows.Application.Current.Resources["CaseVolumeDataViewModel"];
            _caseVolumeModel = _caseVolumeDataViewModel.CaseVolumeModel;
            _sensorDataModel = ((SensorDataViewModel)System.Windows.Application.Current.Resources["SensorDataViewModel"]).SensorDataModel;

            CalibrationConfiguration = (CalibrationConfiguration)System.Windows.Application.Current.Resources["CalibrationConfiguration"];

            CalibrationText = new CalibrationText(CalibrationConfiguration);
            // Both flags start false, so the window shows neither completion nor success until the
            // final rep is processed.
            CalibrationText.CalibrationComplete = false;
            CalibrationText.CalibrationSuccess = false;

            _sensor1CalibrationModel = new CalibrationModel();
            _sensor2CalibrationModel = new CalibrationModel();

            _repCount = 0;
            _caseCount = 0;
        }

        public void ActivateStatusMessageEvent()
        {
            // Any exception from the registration is discarded and the caller carries on.
            try
            {
                CalibrationText.ActivateStatusMessageEvent();
            }
            catch (Exception)
            {
            }
        }

        public void SetZeroDifferentialPressureSignal()
        {
            // Does nothing when no sensor data model was found at construction.
            _sensorDataModel?.UpdateZeroDifferentialPressureSignal();
        }

        public void UpdateDifferentialPressureData()
        {
            // Case 0 writes slots 0 and 1 and case 1 writes slots 2 and 3, sensor 1 before sensor
            // 2, each with three decimals; once both cases are done the slots keep their last
            // values.
            if (_caseCount < NUM_CASES)
            {
                CalibrationText.SensorSignalDataText[_caseCount * 2] = string.Format("{0:0.000}", _sensorDataModel.SensorCalibrationData.VoltageRatioDataList[0].S_VpV);
                CalibrationText.SensorSignalDataText[_caseCount * 2 + 1] = string.Format("{0:0.000}", _sensorDataModel.SensorCalibrationData.VoltageRatioDataList[1].S_VpV);
            }

            // If first case
            if (_caseCount == 0)
            {
                // Shows the next rep to run: with _repCount 1 in case 0 the text reads "Rep 2 of
                // 3".
                CalibrationText.CalRepStatus1Text = "Rep " + (_repCount+1).ToString() + " of " + NUM_REPS.ToString();
                CalibrationText.CalRepStatus2Text = "---";
            }
            // if second case
            else if (_caseCount == 1)
            {
                CalibrationText.CalRepStatus1Text = "Done";
                CalibrationText.CalRepStatus2Text = "Rep " + (_repCount+1).ToString() + " of " + NUM_REPS.ToString();
            }
            else
            {
                // Reached only when _caseCount has reached NUM_CASES after the final rep.
                CalibrationText.CalRepStatus2Text = "Done";
            }
        }

        public void UpdateCalibrationData()
        {
            // Cleared on every call, so the flag reads false during the reps and is set only by
            // the final computation.
            CalibrationText.CalibrationSuccess = false;
            // For the first case
            if (_caseCount == 0 && _repCount == 0)
            {
                _sensor1CalibrationModel.ZeroPressureSignal_VpV = _sensorDataModel.DifferentialPressureDataList[0].VoltageRatioAtSteadyStateLow;
                _sensor2CalibrationModel.ZeroPressureSignal_VpV = _sensorDataModel.DifferentialPressureDataList[1].VoltageRatioAtSteadyStateLow;

                _sensor1CalibrationModel.Case1PressureSignal_VpV = _sensorDataModel.DifferentialPressureDataList[0].VoltageRatioAtSteadyStateHigh;
                _sensor2CalibrationModel.Case1PressureSignal_VpV = _sensorDataModel.DifferentialPressureDataList[1].VoltageRatioAtSteadyStateHigh;

            }
            else if (_caseCount == 1 && _repCount == 0)
            {
                // Rep 0 of each case assigns rather than adds, which replaces any sum left from an
                // earlier run, so the calibration models need no separate clearing.
                _sensor1CalibrationModel.Case2PressureSignal_VpV = _sensorDataModel.DifferentialPressureDataList[0].VoltageRatioAtSteadyStateHigh;
                _sensor2CalibrationModel.Case2PressureSignal_VpV = _sensorDataModel.DifferentialPressureDataList[1].VoltageRatioAtSteadyStateHigh;
            }
            else if (_caseCount < NUM_CASES)
            {
                // Reps 1 and 2 add their high steady-state signal to the sum that rep 0 started.
                if (_caseCount == 0)
                {
                    _sensor1CalibrationModel.Case1PressureSignal_VpV += _sensorDataModel.DifferentialPressureDataList[0].VoltageRatioAtSteadyStateHigh;
                    _sensor2CalibrationModel.Case1PressureSignal_VpV += _sensorDataModel.DifferentialPressureDataList[1].VoltageRatioAtSteadyStateHigh;
                }
                else if (_caseCount == 1)
                {
                    _sensor1CalibrationModel.Case2PressureSignal_VpV += _sensorDataModel.DifferentialPressureDataList[0].VoltageRatioAtSteadyStateHigh;
                    _sensor2CalibrationModel.Case2PressureSignal_VpV += _sensorDataModel.DifferentialPressureDataList[1].VoltageRatioAtSteadyStateHigh;
                }
            }

            _repCount++;

            // After the third rep of a case, _repCount rewinds to 0 and the next case begins.
            if (_repCount >= NUM_REPS)
            {
                _repCount = 0;
                _caseCount++;
            }

            // True only after the sixth call; the three summed reps then become means, e.g. case-1
            // readings of 1.0, 1.2 and 1.1 sum to 3.3 and average 1.1.
            if (_caseCount >= NUM_CASES)
            {
                _sensor1CalibrationModel.Case1PressureSignal_VpV /= NUM_REPS;
                _sensor2CalibrationModel.Case1PressureSignal_VpV /= NUM_REPS;
                _sensor1CalibrationModel.Case2PressureSignal_VpV /= NUM_REPS;
                _sensor2CalibrationModel.Case2PressureSignal_VpV /= NUM_REPS;

                // ComputeCalibrationParameters returns a bool, and the &= on the second sensor
                // makes success require both sensors; each call also receives the absolute
                // pressure from the sensor data model.
                CalibrationText.CalibrationSuccess = _sensor1CalibrationModel.ComputeCalibrationParameters(CalibrationConfiguration.CaseVolumes1_grH2O, CalibrationConfiguration.CaseVolumes2_grH2O, 
                                                                                                     _sensor1CalibrationModel.ZeroPressureSignal_VpV, _sensor1CalibrationModel.Case1PressureSignal_VpV, _sensor1CalibrationModel.Case2PressureSignal_VpV,
                                                                                                     SensorDataModel.AbsolutePressure_Pa) ;
                CalibrationText.CalibrationSuccess &= _sensor2CalibrationModel.ComputeCalibrationParameters(CalibrationConfiguration.CaseVolumes1_grH2O, CalibrationConfiguration.CaseVolumes2_grH2O, 
                                                                                                       _sensor2CalibrationModel.ZeroPressureSignal_VpV, _sensor2CalibrationModel.Case1PressureSignal_VpV, _sensor2CalibrationModel.Case2PressureSignal_VpV, SensorDataModel.AbsolutePressure_Pa);
                if (CalibrationText.CalibrationSuccess)
                {
                    try
                    {
                        // The stored apparatus volume is the mean of the two sensors' estimates,
                        // converted by Constants.grH2O_2_m3; estimates of 10.0 and 10.4 give 10.2
                        // before conversion.
                        _caseVolumeModel.ApparatusVolume_m3 = Constants.grH2O_2_m3 * (_sensor1CalibrationModel.ApparatusVolume_grH2O + _sensor2CalibrationModel.ApparatusVolume_grH2O) / 2.0;

                        CalibrationText.ApparatusVolume1Text_grH2O = string.Format("{0:0.00}", _sensor1CalibrationModel.ApparatusVolume_grH2O);
                        CalibrationText.ApparatusVolume2Text_grH2O = string.Format("{0:0.00}", _sensor2CalibrationModel.ApparatusVolume_grH2O);

                        // The slopes are held in pascals and are scaled by Constants.pa2kPa for
                        // display with three decimals.
                        CalibrationText.Sensor1SlopeText_kPa = string.Format("{0:0.000}", (_sensor1CalibrationModel.CalSlope_Pa * Constants.pa2kPa));
                        CalibrationText.Sensor2SlopeText_kPa = string.Format("{0:0.000}", (_sensor2CalibrationModel.CalSlope_Pa * Constants.pa2kPa));
                    }
                    catch (Exception)
                    {
                        // The calibration file could not be written: it keeps the old values
                        CalibrationText.CalibrationSuccess = false;
                    }
                }

                // Complete is set whether or not the computation succeeded; the action text and
                // its colour tell the two outcomes apart.
                CalibrationText.CalibrationComplete = true;

                if (CalibrationText.CalibrationSuccess)
                {
                    CalibrationText.CalActionText = "Calibration Complete.";
                    CalibrationText.CalActionTextForeground = "Green";
                }
                else
                {
                    CalibrationText.CalActionText = "Calibration Failed, reverting to old values.";
                    CalibrationText.CalActionTextForeground = "Red";
                }


            }
        }


        public void Setup()
        {
            // Only the counters are rewound here; the displayed text keeps its current values.
            _repCount = 0;
            _caseCount = 0;
        }

        public void Reset()
        {
            // Rewinds the counters first, then asks CalibrationText to restore its own display
            // state.
            Setup();
            CalibrationText.Reset();
        }
    }
}
