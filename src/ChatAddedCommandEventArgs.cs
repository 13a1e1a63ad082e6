/*
 * Handler type and payload that announce one chat added by a chat search.
 */
using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    public delegate void OnChatAddedDelegate(ChatAddedCommandEventArgs e);

    public class ChatAddedCommandEventArgs
    {
        public SkypeChat Chat { get; set; }
    }
}
