/*
 * A sealed CommunityToolkit MVVM value-changed message carrying a single int.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TelmeRo.Messages
{
    public sealed class StartMessage : ValueChangedMessage<int>
    {
        public StartMessage(int value) : base(value)
        {
        }
    }
}
