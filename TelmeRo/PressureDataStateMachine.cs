/*
 * Drives the differential-pressure measurement cycle with a hierarchical Stateless state machine
 * advanced by FireEventTick. The machine waits until both sensors report, then finds the
 * zero-pressure signal and re-zeros the offsets. It then waits in Idle until pressure exceeds the
 * search threshold, counts samples until the high steady state is reached, reports it to the main
 * state machine, and cools down before starting over at the zero search. Guards and entry actions
 * call into the shared SensorDataModel, status text goes out as StatusMessages, and a sensor
 * timeout in any Running substate drops to SensorDisconnected.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using TelmeRo.Messages;
using TelmeRo.Models;
using Stateless;

namespace TelmeRo
{
    public class PressureDataStateMachine : ObservableRecipient
    {
        /// <summary>
        /// Settling length in samples. It starts at the count for the default three seconds and is
        /// refreshed from SettlingTime_seconds on every high-pressure check.
        /// </summary>
        public int PRESSURE_DATA_SETTLING_COUNT { get; set; }
        const double DEFAULT_SETTLING_TIME_SECONDS = 3.0;
     

        private SensorDataModel _sensorDataModel;                            // contains pressure data in _sensorDataModel.AbsolutePressure_Pa and _sensorDataModel.DifferentialPressure_Pa

        private MainStateMachine _mainStateMachine;                          // needed to report a found high pressure to the main state machine

        private StateMachine<PressureStates, PressureEvents> _pdStateMachine;

        public string CurrentPdStateName { get; set; }

        public PressureDataStateMachine(SensorDataModel sensorDataModel, MainStateMachine mainStateMachine)
        {
            PRESSURE_DATA_SETTLING_COUNT = GetSettlingSampleCount(DEFAULT_SETTLING_TIME_SECONDS);
            _sensorDataModel = sensorDataModel;

            _mainStateMachine = mainStateMachine;

            _pdStateMachine = new StateMachine<PressureStates, PressureEvents>(PressureStates.WaitingForSensors);
            #region State Transitions

            // Stateless throws on a trigger the current state does not accept. This handler
            // ignores such triggers instead, so ticks and not-reporting events can be fired in any
            // state.
            _pdStateMachine.OnUnhandledTrigger((state, trigger) =>
            {
                return;
            });

            _pdStateMachine.Configure(PressureStates.WaitingForSensors)
                .OnEntry(() => ReportState("WaitingForSensors"))
                .PermitIf(PressureEvents.evPressureDataUpdated, PressureStates.Running, IsSensorsReportingData);


            // Recovery takes two ticks with both sensors reporting: the first returns to
            // WaitingForSensors, and the second passes its guard into Running.
            _pdStateMachine.Configure(PressureStates.SensorDisconnected)
                .OnEntry(() => ReportState("SensorDisconnected"))
                .Permit(PressureEvents.evPressureDataUpdated, PressureStates.WaitingForSensors);


            // Entering Running from outside drills down through FindingZeroPressureSignal to
            // SlopeAboveLowThreshold and runs Reset. Moves between Running's substates do not
            // re-enter Running, so Reset does not run on the return from cool-down. Substates that
            // handle evPressureDataUpdated themselves take precedence over the internal transition
            // here.
            _pdStateMachine.Configure(PressureStates.Running)
                .InitialTransition(PressureStates.FindingZeroPressureSignal)
                .OnEntry(() => ReportState("Running"))
                .OnEntry(Reset)
                .InternalTransition(PressureEvents.evPressureDataUpdated, t => SendCalibrationData())
                .Permit(PressureEvents.evAbsoluteNotReporting, PressureStates.SensorDisconnected)
                .Permit(PressureEvents.evDifferentialNotReporting, PressureStates.SensorDisconnected);


            _pdStateMachine.Configure(PressureStates.FindingZeroPressureSignal)
                .SubstateOf(PressureStates.Running)
                .InitialTransition(PressureStates.SlopeAboveLowThreshold)
                .OnEntry(() => ReportState("FindingZeroDifferentialPressureSignal"))
                .OnEntry(() => SendStatusMessage("Wait"))
                .InternalTransition(PressureEvents.evPressureDataUpdated, t =>
                {
                    // Slopes are recomputed before the low steady-state test, which may fire
                    // evFoundSteadyStatePressureLow.
                    sensorDataModel.ComputeDifferentialPressureVectorSlope();
                    CheckForSteadyStatePressureLow();
                    SendCalibrationData();
                })
                .Permit(PressureEvents.evFoundPressureOffset, PressureStates.Ready);

            _pdStateMachine.Configure(PressureStates.SlopeAboveLowThreshold)
                .SubstateOf(PressureStates.FindingZeroPressureSignal)
                .OnEntry(() => ReportState("SlopeAboveLowThreshold"))
                .Permit(PressureEvents.evFoundSteadyStatePressureLow, PressureStates.SlopeBelowLowThreshold);

            // Entry fires evFoundPressureOffset, so reaching this state leads straight on to
            // Ready.
            _pdStateMachine.Configure(PressureStates.SlopeBelowLowThreshold)
                .SubstateOf(PressureStates.FindingZeroPressureSignal)
                .OnEntry(() => ReportState("SlopeBelowLowThreshold"))
                .OnEntry(FireFoundDifferentialPressureOffsetEvent);

            // Entering Ready re-zeros both differential sensors from their recent samples before
            // dropping into Idle.
            _pdStateMachine.Configure(PressureStates.Ready)
                .SubstateOf(PressureStates.Running)
                .InitialTransition(PressureStates.Idle)
                .OnEntry(() => ReportState("StoppedComputingDifferentialPressureOffset"))
                .OnEntry(() => sensorDataModel.UpdateZeroDifferentialPressureSignal());

            // Idle clears the high-pressure estimate and the counter, shows "Go", and waits for
            // any channel to exceed the search threshold.
            _pdStateMachine.Configure(PressureStates.Idle)
                .SubstateOf(PressureStates.Ready)
                .OnEntry(() => ReportState("Idle"))
                .OnEntry(() => sensorDataModel.ResetMaxDifferentialPressureEstimate())
                .OnEntry(() => sensorDataModel.pCount = 0)
                .OnEntry(() => SendStatusMessage("Go"))
                .PermitIf(PressureEvents.evPressureDataUpdated, PressureStates.FindingSteadyStatePressureHigh, IsDifferentialPressureAboveSearchPressureThreshold);

            // On entry the slopes and the counter are reset. Each later update counts one sample,
            // recomputes the slopes and checks for the high steady state.
            _pdStateMachine.Configure(PressureStates.FindingSteadyStatePressureHigh)
                .SubstateOf(PressureStates.Ready)
                .OnEntry(() => ReportState("FindingHighPressure"))
                .OnEntry(() => ResetDataVectorSlope())
                .OnEntry(() => sensorDataModel.pCount = 0)
                .OnEntry(() => SendStatusMessage("Meas"))
                .PermitIf(PressureEvents.evFoundSteadyStatePressureHigh, PressureStates.FoundSteadyStatePressureHigh)
                .InternalTransition(PressureEvents.evPressureDataUpdated, t =>
                {
                    sensorDataModel.pCount++;
                    sensorDataModel.ComputeDifferentialPressureVectorSlope();
                    CheckForSteadyStatePressureHigh();
                    SendCalibrationData();
                });

            // Always moves to CoolingDown on the next update.
            _pdStateMachine.Configure(PressureStates.FoundSteadyStatePressureHigh)
                .SubstateOf(PressureStates.Ready)
                .OnEntry(() => ReportState("FoundHighPressure"))
                .OnEntry(() => sensorDataModel.pCount = 0)
                .OnEntry(() => SendStatusMessage(""))
                .Permit(PressureEvents.evPressureDataUpdated, PressureStates.CoolingDown);

            // Entry stores the high pressure, refreshes calibration data when calibrating and
            // notifies the main state machine. The cycle restarts at FindingZeroPressureSignal
            // once every channel is at or below the search threshold.
            _pdStateMachine.Configure(PressureStates.CoolingDown)
                .SubstateOf(PressureStates.Ready)
                .OnEntry(() => ReportState("CoolingDown"))
                .OnEntry(() => sensorDataModel.SetDifferentialPressureAtSteadyStateHigh())
                .OnEntry(UpdateDifferentialPressureCalibrationData)
                .OnEntry(() => FireEventHighPressureFound())
                .OnEntry(() => SendStatusMessage("Next"))
                .OnExit(() => sensorDataModel.pCount  = 0)
                .PermitIf(PressureEvents.evPressureDataUpdated, PressureStates.FindingZeroPressureSignal, IsDifferentialPressureBelowSearchPressureThreshold);
            #endregion
        }

        #region helper functions for guards and actions
        private void ReportState(string stateName)
        {
            CurrentPdStateName = stateName;
        }
        public bool IsSensorsReportingData()
        {
            return _sensorDataModel.IsAbsolutePressureReportingData() && _sensorDataModel.IsDifferentialPressureReportingData();
        }
        public bool IsDifferentialPressureAboveSearchPressureThreshold()
        {
            return _sensorDataModel.IsDifferentialPressureAboveSearchThreshold();
        }
        public bool IsDifferentialPressureBelowSearchPressureThreshold()
        {
            return !_sensorDataModel.IsDifferentialPressureAboveSearchThreshold();
        }
        /// <summary>
        /// Fires only when some channel slope is negative and at least the settling count of
        /// samples has been counted since entering FindingSteadyStatePressureHigh. A settling time
        /// of zero or less falls back to three seconds.
        /// </summary>
        public void CheckForSteadyStatePressureHigh()
        {
            double settlingTimeSeconds = _sensorDataModel.SettlingTime_seconds > 0 ? _sensorDataModel.SettlingTime_seconds : DEFAULT_SETTLING_TIME_SECONDS;
            _settlingCount = GetSettlingSampleCount(settlingTimeSeconds);
            PRESSURE_DATA_SETTLING_COUNT = _settlingCount;

            if (_sensorDataModel.IsFoundSteadyStatePressureHigh())
            {
                if (_sensorDataModel.pCount >= _settlingCount)
                {
                    _pdStateMachine.Fire(PressureEvents.evFoundSteadyStatePressureHigh);
                }
            }
        }

        /// <summary>
        /// Assumes one sample every 0.05 s: 3 s gives 60 samples, and any time up to 0.05 s,
        /// including zero, gives 1.
        /// </summary>
        private int GetSettlingSampleCount(double settlingTimeSeconds)
        {
            const double SensorSamplePeriodSeconds = 0.05;

            return Math.Max(1, Convert.ToInt32(Math.Ceiling(settlingTimeSeconds / SensorSamplePeriodSeconds)));
        }

        public bool IsNotFoundMaxDifferentialPressure() { return !_sensorDataModel.IsFoundSteadyStatePressureHigh(); }
        public bool IsSensorNotReportingData() { return !IsSensorsReportingData(); }

        public void Reset()
        {
            _sensorDataModel.ResetDifferentialPressureVectorSlope();
        }

        public void ResetDataVectorSlope()
        {
            _sensorDataModel.ResetDifferentialPressureVectorSlope();
        }

        public bool IsDifferentialPressureBelowUpperThreshold() { return _sensorDataModel.DifferentialPressure_Pa > SensorDataModel.UPPER_DIFFERENTIAL_PRESSURE_THRESHOLD_PA; }

        private int _settlingCount = Constants.DEFAULT_PRESSURE_DATA_SETTLING_COUNT;
        private int _initialDataCount { get; set; }
        /// <summary>
        /// Returns false for the first 21 calls while counting, then tests whether the smoothed
        /// differential pressure is within 0.5 Pa of zero; nothing here resets the counter.
        /// </summary>
        public bool IsFoundZeroDifferentialPressureSignal()
        {
            if (_initialDataCount > 20)
            {
                return Math.Abs(_sensorDataModel.DifferentialPressure_Pa) < SensorDataModel.LOWER_DIFFERENTIAL_PRESSURE_THRESHOLD_PA;
            }
            else
            {
                _initialDataCount++;
                return false;
            }
        }
        #endregion
        public bool isFinishedRecordingData { get; set; } = false;

        #region user defined events
        /// <summary>
        /// The absolute timeout is checked first, so when both sensors are silent only
        /// evAbsoluteNotReporting fires. A data update fires only when both sensors are reporting.
        /// </summary>
        public void FireEventTick()
        {
            if (!_sensorDataModel.IsAbsolutePressureReportingData())
            {
                FireAbsolutePressureSensorNotReporting();
                return;
            }
            if (!_sensorDataModel.IsDifferentialPressureReportingData())
            {
                FireDifferentialPressureSensorNotReporting();
                return;
            }

            _pdStateMachine.Fire(PressureEvents.evPressureDataUpdated);
        }

        /// <summary>
        /// The null-conditional call makes a missing main state machine a no-op.
        /// </summary>
        public void FireEventHighPressureFound()
        {
            _mainStateMachine?.FireEventFoundHighPressure();
        }

        public void FireAbsolutePressureSensorNotReporting()
        {
            _pdStateMachine.Fire(PressureEvents.evAbsoluteNotReporting);
        }

        public void FireDifferentialPressureSensorNotReporting()
        {
            _pdStateMachine.Fire(PressureEvents.evDifferentialNotReporting);
        }

        /// <summary>
        /// Calibration snapshots are sent only while the sensor model is in calibration mode.
        /// </summary>
        public void SendCalibrationData()
        {
            if (_sensorDataModel.IsCalibrating)
            {
                _sensorDataModel.SendCalibrationData();
            }
        }

        public void UpdateDifferentialPressureCalibrationData()
        {
            if (_sensorDataModel.IsCalibrating)
            {
                _sensorDataModel.UpdateDifferentialPressureCalibrationData();
            }
        }

        public void CheckForSteadyStatePressureLow()
        {
            if (_sensorDataModel.CheckSteadyStatePressureLow())
                _pdStateMachine.Fire(PressureEvents.evFoundSteadyStatePressureLow);
        }
        public void FireFoundDifferentialPressureOffsetEvent()
        {
            _pdStateMachine.Fire(PressureEvents.evFoundPressureOffset);
        }
        public void SendStatusMessage(string message)
        {
            Messenger.Send(new StatusMessages(message));
        }

        #endregion
    }
}
