/*
 * Tests CommandsManager by feeding HandleCommand command and reply pairs written the way the
 * client sends them. Each raised event is recorded as a short string, so a test can check both
 * which events fired and their order, along with the friends and chats tables. xUnit builds a new
 * instance of the class for every test, so each test starts with a fresh manager and an empty
 * event list.
 */
using System.Collections.Generic;
using Launchy2Skype;
using Launchy2Skype.SkypeDTO;
using SKYPE4COMLib;
using Xunit;

namespace Launchy2Skype.Tests
{
    public class CommandsManagerTests
    {
        private readonly CommandsManager manager = new CommandsManager();
        private readonly List<string> events = new List<string>();

        /// <summary>
        /// Each handler writes one readable line, for example "status alee Online" or "chat name
        /// #a;1 Team Alpha".
        /// </summary>
        public CommandsManagerTests()
        {
            manager.SkypeVersionReceived += e => events.Add("version");
            manager.UserAddedReceived += e => events.Add("user " + e.User.Username);
            manager.LastUserAdded += () => events.Add("last user");
            manager.UserFullnameReceived += e => events.Add("fullname " + e.User.Username + " " + e.Fullname);
            manager.UserDisplaynameReceived += e => events.Add("displayname " + e.User.Username + " " + e.Displayname);
            manager.UserOnlineStatusReceived += e => events.Add("status " + e.User.Username + " " + e.OnlineStatus);
            manager.ChatAddedReceived += e => events.Add("chat " + e.Chat.Id);
            manager.ChatStatusReceived += e => events.Add("chat status " + e.Chat.Id + " " + e.Status);
            manager.ChatFriendlyNameReceived += e => events.Add("chat name " + e.Chat.Id + " " + e.FriendlyName);
        }

        /// <summary>A command and its reply as the client gives them: "#id text", no prefix for id 0.</summary>
        private void Reply(int id, string command, string reply)
        {
            // Id 7 with "GET USER alee FULLNAME" yields Command "#7 GET USER alee FULLNAME" and
            // the reply prefixed the same way.
            string prefix = id == 0 ? "" : "#" + id + " ";
            // new on the Command interface works because its CoClass attribute makes C# create a
            // CommandClass instead.
            manager.HandleCommand(new Command { Id = id, Command = prefix + command, Reply = prefix + reply });
        }

        [Fact]
        public void DiscoveryFillsTheTablesAndRaisesEachEvent()
        {
            // A full discovery round: the friends search, then one user's three properties, then
            // the chats search and one chat's two properties.
            Reply(100, "SEARCH FRIENDS", "USERS alee, zed");
            Reply(101, "GET USER alee FULLNAME", "USER alee FULLNAME Ann Lee");
            Reply(102, "GET USER alee DISPLAYNAME", "USER alee DISPLAYNAME Annie");
            Reply(103, "GET USER alee ONLINESTATUS", "USER alee ONLINESTATUS ONLINE");
            Reply(104, "SEARCH CHATS", "CHATS #alee/$zed;1, #zed/$alee;2");
            Reply(105, "GET CHAT #alee/$zed;1 STATUS", "CHAT #alee/$zed;1 STATUS MULTI_SUBSCRIBED");
            Reply(106, "GET CHAT #alee/$zed;1 FRIENDLYNAME", "CHAT #alee/$zed;1 FRIENDLYNAME Team Alpha");

            // Both search replies announce their objects in listed order, "last user" follows the
            // friends list, and raw client values become enum names: ONLINE becomes Online and
            // MULTI_SUBSCRIBED becomes Group.
            Assert.Equal(new[]
            {
                "user alee", "user zed", "last user",
                "fullname alee Ann Lee", "displayname alee Annie", "status alee Online",
                "chat #alee/$zed;1", "chat #zed/$alee;2",
                "chat status #alee/$zed;1 Group", "chat name #alee/$zed;1 Team Alpha",
            }, events);
            Assert.Equal(new[] { "alee", "zed" }, manager.friends.Keys);
            Assert.Equal(new[] { "#alee/$zed;1", "#zed/$alee;2" }, manager.chats.Keys);
        }

        [Fact]
        public void VersionSentWithNoIdRaisesSkypeVersionReceived()
        {
            // With id 0 neither the command nor the reply carries a "#id " prefix, and the version
            // reply is still recognised.
            Reply(0, "GET SKYPEVERSION", "SKYPEVERSION 6.0");

            Assert.Equal(new[] { "version" }, events);
        }

        [Fact]
        public void ChatStatusesMapToDialogGroupOrUnsubscribed()
        {
            // The chat has to be known first, because replies about unknown chats are dropped; the
            // search's own event is then cleared so only status events are compared.
            Reply(1, "SEARCH CHATS", "CHATS #a;1");
            events.Clear();
            // The same id is reused for every reply, and each one is still handled.
            foreach (var status in new[] { "UNSUBSCRIBED", "DIALOG", "LEGACY_DIALOG", "MULTI_SUBSCRIBED", "SUBSCRIBED" })
                Reply(2, "GET CHAT #a;1 STATUS", "CHAT #a;1 STATUS " + status);

            // Only DIALOG and LEGACY_DIALOG map to Dialog and only MULTI_SUBSCRIBED maps to Group;
            // any other value, SUBSCRIBED included, maps to Unsubscribed.
            Assert.Equal(new[] { "Unsubscribed", "Dialog", "Dialog", "Group", "Unsubscribed" },
                events.ConvertAll(e => e.Substring("chat status #a;1 ".Length)));
        }

        [Fact]
        public void UserStatusesMapToTheirOwnOrUnknown()
        {
            Reply(1, "SEARCH FRIENDS", "USERS alee");
            events.Clear();
            foreach (var status in new[] { "OFFLINE", "ONLINE", "AWAY", "NA", "DND", "INVISIBLE" })
                Reply(2, "GET USER alee ONLINESTATUS", "USER alee ONLINESTATUS " + status);

            // NA becomes NotAvailable and DND becomes DoNotDisturb, while INVISIBLE, having no
            // value of its own, becomes Unknown.
            Assert.Equal(new[] { "Offline", "Online", "Away", "NotAvailable", "DoNotDisturb", "Unknown" },
                events.ConvertAll(e => e.Substring("status alee ".Length)));
        }

        [Fact]
        public void RepliesAboutUnknownObjectsAndMalformedRepliesAreDropped()
        {
            // Properties of a user or chat that no search has added are ignored rather than
            // creating the object.
            Reply(1, "GET USER ghost FULLNAME", "USER ghost FULLNAME Ghost");
            Reply(2, "GET USER ghost ONLINESTATUS", "USER ghost ONLINESTATUS ONLINE");
            Reply(3, "GET CHAT #ghost;1 STATUS", "CHAT #ghost;1 STATUS MULTI_SUBSCRIBED");
            Reply(4, "GET CHAT #ghost;1 FRIENDLYNAME", "CHAT #ghost;1 FRIENDLYNAME Ghosts");
            // Empty search replies, an ERROR reply and a Command whose Id is 0 and whose strings
            // are null must all pass through without throwing or raising anything.
            manager.HandleCommand(new Command { Id = 5, Command = "#5 SEARCH CHATS", Reply = "" });
            manager.HandleCommand(new Command { Id = 6, Command = "#6 SEARCH FRIENDS", Reply = "" });
            Reply(7, "GET USER alee FULLNAME", "ERROR 2 Unknown command");
            manager.HandleCommand(new Command());

            Assert.Empty(events);
            Assert.Empty(manager.friends);
            Assert.Empty(manager.chats);
        }

        [Fact]
        public void EachFriendsSearchEndsTheListAndAnnouncesOnlyNewUsers()
        {
            // A search listing nobody still ends with "last user", and each later search announces
            // only the names not seen before.
            Reply(1, "SEARCH FRIENDS", "USERS ");
            Reply(2, "SEARCH FRIENDS", "USERS alee");
            var alee = manager.friends["alee"];
            Reply(3, "SEARCH FRIENDS", "USERS alee, bsmith");

            Assert.Equal(new[] { "last user", "user alee", "last user", "user bsmith", "last user" }, events);
            // Repeating a search keeps the same SkypeUser object rather than replacing it.
            Assert.Same(alee, manager.friends["alee"]);
        }
    }
}
