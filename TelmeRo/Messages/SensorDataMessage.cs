/*
 * Wraps SensorData as a sealed CommunityToolkit MVVM value-changed message.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TelmeRo.Messages
{
    public sealed class SensorDataMessage : ValueChangedMessage<SensorData>
    {
        public SensorDataMessage(SensorData value) : base(value)
        {
        }
    }
}
