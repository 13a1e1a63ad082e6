/*
 * Carries a user and the full name reported for them, which the handler stores on that user.
 */
using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    public delegate void OnUserFullnameDelegate(UserFullnameCommandEventArgs e);

    public class UserFullnameCommandEventArgs
    {
        public SkypeUser User { get; set; }
        public string Fullname { get; set; }
    }
}
