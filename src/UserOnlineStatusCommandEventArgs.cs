/*
 * Carries a user and the online status reported for them, which the handler stores to choose the
 * presence icon.
 */
using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    public delegate void OnUserOnlineStatusDelegate(UserOnlineStatusCommandEventArgs e);

    public class UserOnlineStatusCommandEventArgs
    {
        public SkypeUser User { get; set; }
        public SkypeUser.OnlineStatus OnlineStatus { get; set; }
    }
}
