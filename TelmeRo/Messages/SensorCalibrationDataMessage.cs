/*
 * Wraps SensorCalibrationData as a CommunityToolkit MVVM value-changed message; the class is
 * sealed against subclassing.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TelmeRo.Messages
{
    public sealed class SensorCalibrationDataMessage : ValueChangedMessage<SensorCalibrationData>
    {
        public SensorCalibrationDataMessage(SensorCalibrationData value) : base(value)
        {
        }
    }
}
