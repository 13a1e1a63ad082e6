using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    /// <summary>
    /// Carries a friendly-name reply for one group chat.
    /// </summary>
    public delegate void OnChatFriendlyNameDelegate(ChatFriendlyNameCommandEventArgs e);
}
