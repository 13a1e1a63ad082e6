using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    /// <summary>
    /// Carries a chat just stored in the manager's chat table.
    /// </summary>
    public class ChatAddedCommandEventArgs
    {
        public SkypeChat Chat { get; set; }
    }
}
