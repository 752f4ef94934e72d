/*
 * Names the events and states of two state machines, one for the main process and one for the
 * pressure unit with its temperature sensor. Event names carry an ev prefix and state names do
 * not.
 */
namespace TelmeRo
{
    /// <summary>
    /// Main process events and states
    /// </summary>
    public enum MainEvents
    {
        /// <summary>
        /// Members take integer values from zero in declaration order, so inserting one shifts the
        /// number of every member after it.
        /// </summary>
        evTick,
        evCalibrate,
        evFinishedRecordingData,
        evStart,
        evStop,
        evSensorsAttached,
        evSensorsDetached,
        evMaxFoundHighPressure
    }

    /// <summary>
    /// Main process event and states
    /// </summary>
    public enum MainStates
    {
        WaitingForPressureData,
        Running,
        Uncalibrated,
        Calibrating,
        Calibrated,
        Initializing,
        Ready,
        Idle,
        FoundCaseVolume,
    }

    /// <summary>
    /// Pressure unit and associated temperature unit event and states
    /// </summary>
    public enum PressureEvents
    {
        evPressureDataUpdated,
        evFinishedRecordingLatestResult,
        evPressureAboveSearchPressureThreshold,
        evFoundSteadyStatePressureLow,
        evFoundSteadyStatePressureHigh,
        evFoundPressureOffset,
        evAbsoluteNotReporting,
        evDifferentialNotReporting
    }

    /// <summary>
    /// Pressure unit events and states
    /// </summary>
    public enum PressureStates
    {
        WaitingForSensors,
        SensorDisconnected,
        Running,
        FindingZeroPressureSignal,
        SlopeAboveLowThreshold,
        SlopeBelowLowThreshold,
        Ready,
        Idle,
        FindingSteadyStatePressureHigh,
        FoundSteadyStatePressureHigh,
        CoolingDown
    }
}
