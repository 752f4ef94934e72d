/*
 * Holds a line of status text, and a StatusMessages holder that always creates its Message, using
 * the text "Init" when built with no argument.
 */
namespace TelmeRo.Messages
{
    public class StatusMessage
    {
        public string Text { get; set; }
        public StatusMessage(string text)
        {
            Text = text;
        }
    }

    public class StatusMessages
    {
        public StatusMessage Message { get; set; }
        public StatusMessages()
        {
            Message = new StatusMessage("Init");
        }

        public StatusMessages(string message)
        {
            Message = new StatusMessage(message);
        }
    }
}
