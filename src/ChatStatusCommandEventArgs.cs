/*
 * Carries a chat and the status reported for it to OnChatStatusDelegate handlers, which store that
 * status on the chat.
 */
using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    public delegate void OnChatStatusDelegate(ChatStatusCommandEventArgs e);

    public class ChatStatusCommandEventArgs
    {
        public SkypeChat Chat { get; set; }
        public SkypeChat.ChatStatus Status { get; set; }
    }
}
