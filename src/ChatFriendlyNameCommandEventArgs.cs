/*
 * Handler type and payload that pair a known chat with the friendly name parsed from a reply.
 */
using Launchy2Skype.SkypeDTO;
using System;

namespace Launchy2Skype
{
    public delegate void OnChatFriendlyNameDelegate(ChatFriendlyNameCommandEventArgs e);

    public class ChatFriendlyNameCommandEventArgs
    {
        public SkypeChat Chat { get; set; }
        public String FriendlyName { get; set; }
    }
}
