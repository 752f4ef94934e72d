/*
 * Wraps CaseVolumeData as a CommunityToolkit MVVM value-changed message for the messenger.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TelmeRo.Messages
{
    public class CaseVolumeDataMessage : ValueChangedMessage<CaseVolumeData>
    {
        public CaseVolumeDataMessage(CaseVolumeData value) : base(value)
        {
        }
    }
}
