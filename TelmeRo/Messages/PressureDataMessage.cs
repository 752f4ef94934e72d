/*
 * Wraps PressureData as a CommunityToolkit MVVM value-changed message for messenger delivery.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TelmeRo.Messages
{
    public class PressureDataMessage : ValueChangedMessage<PressureData>
    {
        public PressureDataMessage(PressureData value) : base(value)
        {
        }
    }
}
