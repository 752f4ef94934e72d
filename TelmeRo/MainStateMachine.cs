/*
 * Drives the measurement workflow with a Stateless hierarchical state machine. It waits for both
 * sensors, then enters the Running superstate, whose substates move from uncalibrated or
 * calibrating to calibrated, initializing and ready (idle or found case volume). Most transitions
 * fire on evTick and are gated by guard methods. These read the sensor-attached flags,
 * SensorDataModel, CaseVolumeModel and two resources taken from App.Current, so a periodic caller
 * must keep the flags current and fire ticks. Entry actions record a name in CurrentStateName;
 * entering FoundCaseVolume appends a new case-volume estimate. Triggers not permitted in the
 * current state are ignored rather than thrown.
 */
using Stateless;
using TelmeRo.Models;
using TelmeRo.ViewModels;
using TelmeRo.Configuration;

namespace TelmeRo
{
    public class MainStateMachine
    {
        public string CurrentStateName { get; set; }

        public bool isAbsoluteSensorAttached { get; set; } = false;
        public bool isDifferentialSensorAttached { get; set; } = false;

        private SensorDataModel SensorDataModel { get; set; }
        private CaseVolumeModel CaseVolumeModel { get; set; }
        private CalibrationConfiguration CalibrationConfiguration { get; set; }
        private UserParametersViewModel UserParametersViewModel { get; set; }

        private StateMachine<MainStates, MainEvents> _mainStateMachine;


        public MainStateMachine(CaseVolumeModel caseVolume, SensorDataModel sensorData)
        {
            SensorDataModel = sensorData;
            CaseVolumeModel = caseVolume;

            // Both resources are looked up by key at construction. A missing key or a different
            // type throws here, so the application resources must exist before this object is
            // built.
            CalibrationConfiguration = (CalibrationConfiguration)App.Current.Resources["CalibrationConfiguration"];
            UserParametersViewModel = (UserParametersViewModel)App.Current.Resources["UserParametersViewModel"];



            // Stateless does not run entry actions for the initial state, so CurrentStateName
            // stays unset until the first transition.
            _mainStateMachine = new StateMachine<MainStates, MainEvents>(MainStates.WaitingForPressureData);

            // Without this handler, Stateless throws InvalidOperationException for a trigger that
            // is not permitted, such as evStart while waiting. Here such triggers are silently
            // dropped.
            _mainStateMachine.OnUnhandledTrigger(
            (state, trigger) =>
            {
                return;
            });


            // The guard is evaluated on each tick, so both attached flags must be true before the
            // tick that should start Running.
            _mainStateMachine.Configure(MainStates.WaitingForPressureData)
                .OnEntry(t => SetState("Waiting"))
                .OnEntry(DisableStartButton)
                .OnEntry(DisableCalibrateButton)
                .PermitIf(MainEvents.evTick, MainStates.Running, isSensorsAttached);


            // Entering Running lands directly in Uncalibrated through the initial transition. Its
            // substates inherit the evCalibrate permit and the return to waiting when a sensor is
            // lost.
            _mainStateMachine.Configure(MainStates.Running)
                .InitialTransition(MainStates.Uncalibrated)
                .OnEntry(t => SetState("Running"))
                .Permit(MainEvents.evCalibrate, MainStates.Calibrating)
                .PermitIf(MainEvents.evTick, MainStates.WaitingForPressureData, isSensorsDetached);

            // With a calibration configuration that is already valid, the first tick in
            // Uncalibrated moves straight to Calibrated without running a calibration.
            _mainStateMachine.Configure(MainStates.Uncalibrated)
                .SubstateOf(MainStates.Running)
                .OnEntry(t => SetState("Uncalibrated"))
                .PermitIf(MainEvents.evTick, MainStates.Calibrated, isCalibrated);

            // Leaves on a tick only once SensorDataModel reports that calibrating has finished and
            // the configured values pass HasValidCalibrationConfiguration.
            _mainStateMachine.Configure(MainStates.Calibrating)
                .SubstateOf(MainStates.Running)
                .OnEntry(t => SetState("Calibrating"))
                .OnEntry(DisableStartButton)
                .PermitIf(MainEvents.evTick, MainStates.Calibrated, isCalibrated);

            _mainStateMachine.Configure(MainStates.Calibrated)
                .SubstateOf(MainStates.Running)
                .OnEntry(t => SetState("Calibrated"))
                .OnEntry(EnableStartButton)
                .Permit(MainEvents.evStart, MainStates.Initializing);

            // InitializeData clears the case-volume list and CreateDataFile ensures a data file
            // name. isInitialized then lets the next tick enter Ready, whose initial transition
            // lands in Idle.
            _mainStateMachine.Configure(MainStates.Initializing)
                .SubstateOf(MainStates.Running)
                .OnEntry(t => SetState("Initializing"))
                .OnEntry(InitializeData)
                .OnEntry(CreateDataFile)
                .PermitIf(MainEvents.evTick, MainStates.Ready, isInitialized);


            _mainStateMachine.Configure(MainStates.Ready)
                .SubstateOf(MainStates.Running)
                .InitialTransition(MainStates.Idle)
                .OnEntry(t => SetState("Ready"));

            _mainStateMachine.Configure(MainStates.Idle)
                .SubstateOf(MainStates.Ready)
                .OnEntry(t => SetState("Idle"))
                .Permit(MainEvents.evStart, MainStates.Initializing)
                .PermitIf(MainEvents.evMaxFoundHighPressure, MainStates.FoundCaseVolume, canComputeCaseVolume);

            // Each entry appends one estimate, and the next tick returns to Idle to wait for the
            // next high-pressure event.
            _mainStateMachine.Configure(MainStates.FoundCaseVolume)
                .SubstateOf(MainStates.Ready)
                .OnEntry(t => SetState("FoundCaseVolume"))
                .OnEntry(ComputeCaseVolume)
                .OnEntry(UpdateMainWindowAndWriteDataToFile)
                .Permit(MainEvents.evTick, MainStates.Idle);
        }

        public void UserStart()
        {
            _mainStateMachine.Fire(MainEvents.evStart);
        }

        public void ComputeDifferentialPressureOffset()
        {
        }

        public void ComputeCaseVolume()
        {
            // Uses the current absolute pressure with the differential pressure captured at high
            // steady state. CaseVolumeModel must have its CalibrationConfiguration set beforehand,
            // or the call throws.
            CaseVolumeModel.ComputeCaseVolume(SensorDataModel.AbsolutePressure_Pa,
                                               SensorDataModel.DifferentialPressureAtSteadyStateHigh_Pa);
        }

        private void UpdateMainWindowAndWriteDataToFile()
        {

        }

        private bool isSensorsAttached()
        {
            return isAbsoluteSensorAttached && isDifferentialSensorAttached;
        }

        private bool isSensorsDetached()
        {
            // The exact negation of isSensorsAttached: true when either sensor is missing.
            return !isAbsoluteSensorAttached || !isDifferentialSensorAttached;
        }

        private bool isCalibrated()
        {
            return !SensorDataModel.IsCalibrating && HasValidCalibrationConfiguration();
        }

        private bool isInitialized()
        {
            return CaseVolumeModel.CaseVolumeDataList != null && !string.IsNullOrEmpty(UserParametersViewModel.DataFileName);
        }

        private bool canComputeCaseVolume()
        {
            return SensorDataModel.AbsolutePressure_Pa > 0 && SensorDataModel.DifferentialPressureAtSteadyStateHigh_Pa > 0;
        }

        private void InitializeData()
        {
            CaseVolumeModel.Reset();
        }

        private void CreateDataFile()
        {
            if (string.IsNullOrEmpty(UserParametersViewModel.DataFileName))
            {
                UserParametersViewModel.SetDataFileName();
            }
        }

        private bool HasValidCalibrationConfiguration()
        {
            // Both apparatus volumes must lie within the shared Constants limits, and both slopes
            // between 90 and 150 inclusive. For example, a slope of 118 passes and 160 fails.
            return CalibrationConfiguration.ApparatusVolume1_grH2O >= Constants.MIN_APPARATUS_VOLUME_GRH2O && CalibrationConfiguration.ApparatusVolume1_grH2O <= Constants.MAX_APPARATUS_VOLUME_GRH2O
                && CalibrationConfiguration.ApparatusVolume2_grH2O >= Constants.MIN_APPARATUS_VOLUME_GRH2O && CalibrationConfiguration.ApparatusVolume2_grH2O <= Constants.MAX_APPARATUS_VOLUME_GRH2O
                && CalibrationConfiguration.Sensor1Slope_kPa >= 90 && CalibrationConfiguration.Sensor1Slope_kPa <= 150
                && CalibrationConfiguration.Sensor2Slope_kPa >= 90 && CalibrationConfiguration.Sensor2Slope_kPa <= 150;
        }


        private void EnableStartButton()
        {
        }
        private void DisableStartButton()
        {
        }
        private void DisableCalibrateButton()
        {

        }

        #region firing events using public keyword to allow access
        public void FireEventTick()
        {
            // Exceptions from tick handling, including those thrown by entry actions, are
            // swallowed here. The other Fire methods let them propagate.
            try
            {
                if (_mainStateMachine != null)
                {
                    _mainStateMachine.Fire(MainEvents.evTick);
                }
            }
            catch (Exception)
            {

            }
        }
        public void FireEventFoundHighPressure()
        {
            _mainStateMachine.Fire(MainEvents.evMaxFoundHighPressure);
        }

        public void FireEventFinishedRecordingData()
        {
            // No state configures evFinishedRecordingData, so the unhandled-trigger handler always
            // drops it.
            _mainStateMachine.Fire(MainEvents.evFinishedRecordingData);
        }

        #endregion

        #region helper methods
        public void SetState(string stateName)
        {
            CurrentStateName = stateName;
        }
        #endregion
    }
}
