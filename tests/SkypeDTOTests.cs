/*
 * Tests the user and chat objects on their own, with no client involved: word matching against one
 * chosen field, the display text of a user and the icon picked for each online status.
 */
using Launchy2Skype;
using Launchy2Skype.SkypeDTO;
using Xunit;

namespace Launchy2Skype.Tests
{
    public class SkypeDTOTests
    {
        [Fact]
        public void UserMatchesWhenEveryWordIsInOneField()
        {
            var user = new SkypeUser { Username = "alee", FullName = "Ann Lee" };

            Assert.True(user.IsMatch("lee ann", SkypeUser.MatchBy.FullName));
            Assert.False(user.IsMatch("ann bob", SkypeUser.MatchBy.FullName));
            Assert.True(user.IsMatch("al ee", SkypeUser.MatchBy.Username));
            Assert.False(user.IsMatch("ann", SkypeUser.MatchBy.Username));
            Assert.False(user.IsMatch("a", SkypeUser.MatchBy.DisplayName));
            user.DisplayName = "Annie";
            Assert.True(user.IsMatch("nni", SkypeUser.MatchBy.DisplayName));
        }

        [Fact]
        public void ChatMatchesWhenEveryWordIsInItsFriendlyName()
        {
            var chat = new SkypeChat { FriendlyName = "Team Alpha" };

            Assert.True(chat.IsMatch("alpha team"));
            Assert.False(chat.IsMatch("alpha beta"));
        }

        [Fact]
        public void ToStringPrefersDisplayNameThenFullNameThenUsername()
        {
            var user = new SkypeUser { Username = "alee" };
            Assert.Equal("alee", user.ToString());
            Assert.Equal("alee", user.ToString(true));

            user.FullName = "Ann Lee";
            Assert.Equal("Ann Lee (alee)", user.ToString());

            user.DisplayName = "Annie";
            Assert.Equal("Annie (alee)", user.ToString());
            Assert.Equal("Annie", user.ToString(true));
        }

        [Fact]
        public void IconFollowsOnlineStatus()
        {
            // Builds a user with only Status set; Unknown shares the offline icon and NotAvailable
            // shares the away icon.
            string Icon(SkypeUser.OnlineStatus status) => new SkypeUser { Status = status }.GetIconName();

            Assert.Equal(Constants.Icons.ONLINE, Icon(SkypeUser.OnlineStatus.Online));
            Assert.Equal(Constants.Icons.OFFLINE, Icon(SkypeUser.OnlineStatus.Offline));
            Assert.Equal(Constants.Icons.OFFLINE, Icon(SkypeUser.OnlineStatus.Unknown));
            Assert.Equal(Constants.Icons.AWAY, Icon(SkypeUser.OnlineStatus.Away));
            Assert.Equal(Constants.Icons.AWAY, Icon(SkypeUser.OnlineStatus.NotAvailable));
            Assert.Equal(Constants.Icons.DONOTDISTURB, Icon(SkypeUser.OnlineStatus.DoNotDisturb));
        }
    }
}
