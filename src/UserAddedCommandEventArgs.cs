/*
 * Carries a newly found friend, for whom the handler requests full name, display name and status.
 */
using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    public delegate void OnUserAddedDelegate(UserAddedCommandEventArgs e);

    public class UserAddedCommandEventArgs
    {
        public SkypeUser User { get; set; }
    }
}
