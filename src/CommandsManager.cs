/*
 * Turns Skype API command and reply pairs into typed events. HandleCommand picks a branch from the
 * lowercased command text, or from the reply for online status. It parses the reply with one of
 * the static patterns and raises the matching event. Replies to friend and chat searches fill the
 * friends and chats dictionaries. The chat-status, name and online-status branches look their
 * subject up there, so a reply about a user or chat that no earlier search added is dropped
 * without any event. Instance hands out one shared object, but the public constructor also allows
 * separate instances with their own dictionaries and handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SKYPE4COMLib;
using System.Text.RegularExpressions;
using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    public class CommandsManager
    {
        #region events

        /// <summary>
        /// Each event is raised only when a handler is attached. In the get-chat, get-user and
        /// online-status branches the reply is not even parsed without a handler, while search
        /// replies still fill the dictionaries.
        /// </summary>
        public event OnSkypeVersionDelegate SkypeVersionReceived = null;
        public event OnChatFriendlyNameDelegate ChatFriendlyNameReceived = null;
        public event OnChatStatusDelegate ChatStatusReceived = null;
        public event OnUserFullnameDelegate UserFullnameReceived = null;
        public event OnUserDisplaynameDelegate UserDisplaynameReceived = null;
        public event OnUserOnlineStatusDelegate UserOnlineStatusReceived = null;
        public event OnUserAddedDelegate UserAddedReceived = null;
        public event OnChatAddedDelegate ChatAddedReceived = null;
        /// <summary>
        /// Raised once per matched friends-search reply after its new users are added, even when
        /// the list is empty or every name was already known.
        /// </summary>
        public event OnLastUserAddedDelegate LastUserAdded = null;

        #endregion

        #region private members

        /// <summary>
        /// Guards only the lazy creation in Instance; HandleCommand takes no lock.
        /// </summary>
        private static object lockObject = new object();
        private static CommandsManager instance = null;

        /// <summary>
        /// The lazy id stops at the first " STATUS ", so "CHAT #a/$b STATUS DIALOG" gives chatId
        /// "#a/$b" and status "DIALOG". Case is ignored for matching only; the switch below
        /// compares the captured status exactly.
        /// </summary>
        private static Regex regexChatStatus = new Regex("CHAT (?<chatId>.+?) STATUS (?<status>.+)",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static Regex regexChatFriendlyName = new Regex("CHAT (?<chatId>.+?) FRIENDLYNAME (?<friendlyName>.+)",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// User patterns are case-sensitive, and the lazy user group ends at the first " FULLNAME
        /// ", so "USER bob FULLNAME John Smith" yields user "bob" and name "John Smith".
        /// </summary>
        private static Regex regexUserFullname = new Regex("USER (?<user>.+?) FULLNAME (?<name>.+)",
            RegexOptions.Compiled);

        private static Regex regexUserDisplayname = new Regex("USER (?<user>.+?) DISPLAYNAME (?<name>.+)",
            RegexOptions.Compiled);

        /// <summary>
        /// Applied to the reply of whatever command was sent, because the online-status branch is
        /// chosen from the reply text alone.
        /// </summary>
        private static Regex regexUserOnlineStatus = new Regex("USER (?<user>.+?) ONLINESTATUS (?<status>.+)",
            RegexOptions.Compiled);

        /// <summary>
        /// Expects a reply like "#5 FRIENDS alice, bob"; everything after the second word is the
        /// comma-separated username list, which may be empty.
        /// </summary>
        private static Regex regexSearchFriends = new Regex("#\\d+ \\w+ (?<users>.*)",
            RegexOptions.Compiled);

        /// <summary>
        /// Each match is either an id that starts with '#' and runs up to a comma or to the end of
        /// the reply, or a lone space whose empty group is skipped later.
        /// </summary>
        private static Regex regexSearchChats = new Regex("(?<chatId>#.+?)(?:,|$)| ",
            RegexOptions.Compiled);

        #endregion

        /// <summary>
        /// Keyed by the chat id exactly as captured from a search-chats reply, using the default
        /// case-sensitive comparer; later chat replies must carry the same spelling to be found.
        /// </summary>
        public Dictionary<string, SkypeChat> chats = new Dictionary<string, SkypeChat>();
        /// <summary>
        /// Keyed by username from friends-search replies; this class adds entries once and never
        /// removes them.
        /// </summary>
        public Dictionary<string, SkypeUser> friends = new Dictionary<string, SkypeUser>();

        #region instantiation

        /// <summary>
        /// Creates the instance on first access under the lock, so concurrent first callers share
        /// one object.
        /// </summary>
        public static CommandsManager Instance
        {
            get
            {
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        instance = new CommandsManager();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Being public, it lets code build instances apart from the shared one, each with its own
        /// dictionaries and event handlers.
        /// </summary>
        public CommandsManager()
        {
        }

        #endregion

        /// <summary>
        /// An exception from a malformed reply or a throwing handler ends processing of that reply;
        /// it is written to the trace and goes no further.
        /// </summary>
        public void HandleCommand(Command cmd)
        {
            try
            {
                // Only the command is lowercased for branch selection; the reply keeps its case
                // because the user patterns, the ONLINESTATUS test and the status switches compare
                // it case-sensitively.
                string commandText = cmd.Command.ToLower();
                string replyText = cmd.Reply;

                string chatId;
                string[] usernames;
                SkypeUser user;
                SkypeChat chat;
                SkypeChat.ChatStatus chatStatus;
                SkypeUser.OnlineStatus userStatus;

                Match match;

                if (commandText.Contains(" get chat "))
                {
                    // CHAT #username/$123456hash STATUS DIALOG
                    // Where STATUS can be: UNSUBSCRIBED, SUBSCRIBED or MULTI_SUBSCRIBED
                    if (commandText.EndsWith(" status"))
                    {
                        if (ChatStatusReceived != null)
                        {
                            match = regexChatStatus.Match(replyText);
                            // An unmatched reply or an id not in chats raises nothing.
                            if (match.Success && chats.TryGetValue(match.Groups["chatId"].Value, out chat))
                            {
                                // DIALOG and LEGACY_DIALOG both map to Dialog; any other text,
                                // SUBSCRIBED or a lowercase value included, becomes Unsubscribed.
                                switch (match.Groups["status"].Value)
                                {
                                    case "UNSUBSCRIBED":
                                        chatStatus = SkypeChat.ChatStatus.Unsubscribed; break;
                                    case "LEGACY_DIALOG":
                                    case "DIALOG":
                                        chatStatus = SkypeChat.ChatStatus.Dialog; break;
                                    case "MULTI_SUBSCRIBED":
                                        chatStatus = SkypeChat.ChatStatus.Group; break;
                                    default:
                                        chatStatus = SkypeChat.ChatStatus.Unsubscribed; break;
                                }
                                // The stored chat's Status property is not changed here; only the
                                // event args carry the new value.
                                ChatStatusReceived(new ChatStatusCommandEventArgs { Chat = chat, Status = chatStatus });
                            }
                        }
                    }

                    // CHAT #username/$123456hash FRIENDLYNAME This is cool project
                    else if (commandText.EndsWith(" friendlyname"))
                    {
                        if (ChatFriendlyNameReceived != null)
                        {
                            match = regexChatFriendlyName.Match(replyText);
                            if (match.Success && chats.TryGetValue(match.Groups["chatId"].Value, out chat))
                            {
                                // SkypeChat.FriendlyName, which IsMatch searches, is not set here;
                                // only the args carry the name.
                                ChatFriendlyNameReceived(new ChatFriendlyNameCommandEventArgs
                                {
                                    Chat = chat,
                                    FriendlyName = match.Groups["friendlyName"].Value
                                });
                            }
                        }
                    }
                }

                // USER username ONLINESTATUS OFFLINE
                // Where ONLINE STATUS can be: UNKNOWN AWAY DND INVISIBLE LOGGEDOUT NOTAVAILABLE
                if (replyText.Contains(" ONLINESTATUS "))
                {
                    // This test heads the else-if chain below, so any reply containing "
                    // ONLINESTATUS " is handled here and never reaches the user, search or version
                    // branches, whatever command produced it.
                    if (UserOnlineStatusReceived != null)
                    {
                        match = regexUserOnlineStatus.Match(replyText);
                        if (match.Success && friends.TryGetValue(match.Groups["user"].Value, out user))
                        {
                            // "NA" maps to NotAvailable; other words, such as INVISIBLE or
                            // LOGGEDOUT, fall to Unknown.
                            switch (match.Groups["status"].Value)
                            {
                                case "OFFLINE": userStatus = SkypeUser.OnlineStatus.Offline; break;
                                case "ONLINE": userStatus = SkypeUser.OnlineStatus.Online; break;
                                case "AWAY": userStatus = SkypeUser.OnlineStatus.Away; break;
                                case "NA": userStatus = SkypeUser.OnlineStatus.NotAvailable; break;
                                case "DND": userStatus = SkypeUser.OnlineStatus.DoNotDisturb; break;
                                default: userStatus = SkypeUser.OnlineStatus.Unknown; break;
                            }
                            UserOnlineStatusReceived(new UserOnlineStatusCommandEventArgs { User = user, OnlineStatus = userStatus });
                        }
                    }
                }

                    // USER username FULLNAME John Smith
                else if (commandText.Contains(" get user "))
                {

                    // Tested without a leading space, so any get-user command ending in "fullname"
                    // takes this branch; "displayname" is tried only when it does not.
                    if (commandText.EndsWith("fullname"))
                    {
                        if (UserFullnameReceived != null)
                        {
                            match = regexUserFullname.Match(replyText);
                            if (match.Success && friends.TryGetValue(match.Groups["user"].Value, out user))
                            {
                                UserFullnameReceived(new UserFullnameCommandEventArgs { User = user, Fullname = match.Groups["name"].Value });
                            }
                        }
                    }

                        // USER username DISPLAYNAME Joe
                    else if (commandText.EndsWith("displayname"))
                    {
                        if (UserDisplaynameReceived != null)
                        {
                            match = regexUserDisplayname.Match(replyText);
                            if (match.Success && friends.TryGetValue(match.Groups["user"].Value, out user))
                            {
                                UserDisplaynameReceived(new UserDisplaynameCommandEventArgs { User = user, Displayname = match.Groups["name"].Value });
                            }
                        }
                    }
                }
                else if (commandText.EndsWith(" search friends"))
                {
                    match = regexSearchFriends.Match(replyText);
                    if (match.Success)
                    {
                        // Splitting on ", " with empty entries removed turns "alice, bob" into two
                        // names and an empty capture into none.
                        usernames = match.Groups["users"].Value.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string username in usernames)
                        {
                            // Known usernames are skipped, so a repeated search keeps the existing
                            // SkypeUser objects and raises UserAddedReceived only for new names.
                            if (!friends.ContainsKey(username))
                            {
                                user = new SkypeUser { Username = username };
                                friends[username] = user;
                                if (UserAddedReceived != null)
                                {
                                    UserAddedReceived(new UserAddedCommandEventArgs { User = user });
                                }
                            }
                        }
                        // Notify that all users received
                        if (LastUserAdded != null)
                        {
                            LastUserAdded();
                        }
                    }
                }
                else if (commandText.EndsWith(" search chats"))
                {
                    // Substring(1) drops the first character before matching; an empty reply
                    // throws here and is traced below.
                    MatchCollection results = regexSearchChats.Matches(replyText.Substring(1));

                    // Example: for the reply "#7 CHATS #a/$b, #c/$d" the scanned text is "7 CHATS
                    // #a/$b, #c/$d", giving ids "#a/$b" and "#c/$d" plus empty groups from
                    // lone-space matches. With the leading '#' kept, the first id would run from
                    // it through "CHATS #a/$b".
                    foreach (Match m in results)
                    {
                        chatId = m.Groups["chatId"].Value;
                        // Trim strips spaces left around an id; lone-space matches stay empty and
                        // are skipped by the length check.
                        chatId = chatId.Trim();
                        if (chatId.Length > 0)
                        {
                            chat = new SkypeChat { Id = chatId };
                            // Assigning by index replaces any chat already stored under this id
                            // with a fresh SkypeChat, losing its friendly name and status, and
                            // ChatAddedReceived fires again for it.
                            chats[chatId] = chat;
                            if (ChatAddedReceived != null)
                            {
                                ChatAddedReceived(new ChatAddedCommandEventArgs { Chat = chat });
                            }
                        }
                    }
                }
                else if (commandText == "get skypeversion" && SkypeVersionReceived != null)
                {
                    // Reached only when the whole lowercased command equals "get skypeversion";
                    // the event always carries an empty Version rather than text from the reply.
                    SkypeVersionReceived(new SkypeVersionCommandEventArgs { Version = string.Empty });
                }

            }
            catch (Exception ex)
            {
                // Dictionary entries added and events raised before the exception are not undone,
                // so a search reply can be left half applied.
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }
    }
}
