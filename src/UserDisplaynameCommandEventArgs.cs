/*
 * Carries a user and the display name reported for them, which the handler stores on that user.
 */
using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    public delegate void OnUserDisplaynameDelegate(UserDisplaynameCommandEventArgs e);

    public class UserDisplaynameCommandEventArgs
    {
        public SkypeUser User { get; set; }
        public string Displayname { get; set; }
    }
}
