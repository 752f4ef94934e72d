/*
 * Small enums for the hub connection status, attach and detach notices, and the kind of
 * voltage-ratio sensor.
 */
namespace TelmeRo.InputDevices
{
    public enum VintHubStatus
    {
        unknown,
        open,
        closed
    }

    public enum PhidgetEvent
    {
        attach,
        detach
    }

    public enum VoltageRatioSensorType
    {
        Unspecified,
        AbsolutePressureSensor,
        DifferentialPressureSensor
    }
}
