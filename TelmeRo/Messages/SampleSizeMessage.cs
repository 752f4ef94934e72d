/*
 * Wraps a SampleSizeData value as a CommunityToolkit MVVM value-changed message.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TelmeRo.Messages
{
    public class SampleSizeMessage : ValueChangedMessage<SampleSizeData>
    {
        public SampleSizeMessage(SampleSizeData value) : base(value)
        {
        }
    }
}
