using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    /// <summary>
    /// Raised for each chat found by the chat search.
    /// </summary>
    public delegate void OnChatAddedDelegate(ChatAddedCommandEventArgs e);
}
