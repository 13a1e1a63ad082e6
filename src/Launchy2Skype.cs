/*
 * Makes a Launchy plugin that finds Skype contacts and group chats for a typed query and opens a
 * conversation with the chosen one. The first init starts a dedicated thread that hooks the
 * CommandsManager events, creates the Skype COM object, routes its replies to the manager,
 * attaches and then runs a Windows message loop. The data arrives as a chain of requests: the
 * version reply triggers SEARCH FRIENDS, each added user triggers three GET USER requests whose
 * replies fill that user, the last-user event triggers SEARCH CHATS, and each chat's status reply
 * triggers a friendly-name request for group chats. getResults and launchItem only read the
 * manager's friends and chats collections, so results fill in gradually as replies come back.
 * Every command shares one static Command object, serialized by commandLockObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Interop;
using Launchy2Skype.SkypeDTO;
using LaunchySharp;
using SKYPE4COMLib;


namespace Launchy2Skype
{
    public partial class Launchy2Skype : IPlugin
    {
        #region IPlugin implementation

        /// <summary>
        /// Returns 0 until init has hashed the plugin name into the id.
        /// </summary>
        public uint getID()
        {
            return m_id;
        }

        public string getName()
        {
            return this.m_name;
        }

        /// <summary>
        /// The host services are stored on every call, but the id, settings and commands thread are
        /// set up only on the first call for this instance. A null host returns before any of that,
        /// so no thread is started.
        /// </summary>
        public void init(IPluginHost pluginHost)
        {
            this.m_pluginHost = pluginHost;
            if (this.m_pluginHost == null)
                return;

            this.m_catItemFactory = this.m_pluginHost.catItemFactory();
            this.m_launchyPaths = this.m_pluginHost.launchyPaths();

            lock (pluginInitializedLock)
            {
                if (!this.pluginInitialized)
                {
                    // Initialize id and icons path
                    this.m_id = this.m_pluginHost.hash(this.m_name);
                    this.m_labelHash = this.m_id;

                    this.launchyIconsPath = this.m_launchyPaths.getIconsPath();
                    // These fields are what getResults and internalInit read; endDialog changes
                    // them together with the saved settings.
                    this.searchContacts = Properties.Settings.Default.SearchAmongContacts;
                    this.searchGroupChats = Properties.Settings.Default.SearchAmongGroupChats;
                    this.forceSkypeClientAttach = Properties.Settings.Default.ForceSkypeClientAttach;

                    // Initialize the new commands manager
                    commandsThread = new System.Threading.Thread(() =>
                    {
                        // Handlers are hooked before the Skype object exists, so no reply to the
                        // version request can arrive before there is a handler for it.
                        var cmdMgr = CommandsManager.Instance;
                        cmdMgr.SkypeVersionReceived += Instance_SkypeVersionReceived;
                        cmdMgr.UserAddedReceived += Instance_UserAddedReceived;
                        cmdMgr.UserFullnameReceived += Instance_UserFullnameReceived;
                        cmdMgr.UserDisplaynameReceived += Instance_UserDisplaynameReceived;
                        cmdMgr.UserOnlineStatusReceived += Instance_UserOnlineStatusReceived;
                        cmdMgr.LastUserAdded += Instance_LastUserAdded;
                        cmdMgr.ChatAddedReceived += Instance_ChatAddedReceived;
                        cmdMgr.ChatStatusReceived += Instance_ChatStatusReceived;
                        cmdMgr.ChatFriendlyNameReceived += Instance_ChatFriendlyNameReceived;

                        // Get the skype instance
                        skype = new SkypeClass();
                        // The manager receives every reply, and the handlers above react to the
                        // events it raises. This must be in place before internalInit sends its
                        // first command.
                        skype.Reply += cmdMgr.HandleCommand;

                        // getResults raises Initialize to retry the attach, which runs
                        // internalInit on the caller's thread under attachedToSkypeLock.
                        this.Initialize += new Action(() =>
                            {
                                this.internalInit();
                            });

                        internalInit();

                        // Start the Windows message pump
                        Application.Run();
                    });

                    // Start returns at once, so init does not wait for the attach and early
                    // searches may find empty lists.
                    commandsThread.Start();

                    // Set inside the lock, so a second init on this instance skips the whole
                    // setup.
                    this.pluginInitialized = true;
                }
            }
        }

        /// <summary>
        /// Attaches once the client runs, or always when forced; a failed attach stays detached, so
        /// that the next search tries again. The version request starts the chain of searches.
        /// </summary>
        private void internalInit()
        {
            lock (attachedToSkypeLock)
            {
                // Returns when already attached, or when no client is running and attaching is not
                // forced.
                if (this.attachedToSkype || !(skype.Client.IsRunning || this.forceSkypeClientAttach))
                    return;
                try
                {
                    skype.Attach(8, true);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    return;
                }
                this.attachedToSkype = true;
                // Sent with no id: the manager knows the version reply by its exact command text.
                skype.SendCommand(new SKYPE4COMLib.Command() { Command = Constants.Commands.GET_SKYPEVERSION });
            }
        }

        /// <summary>
        /// Only the first version reply starts the friend search; any later one is ignored.
        /// </summary>
        private void Instance_SkypeVersionReceived(SkypeVersionCommandEventArgs e)
        {
            if (!searchSent)
            {
                searchSent = true;
                SendCommand(Constants.Commands.SEARCH_FRIENDS);
            }
        }

        /// <summary>
        /// Chats are searched only after friends, so the two searches never run at the same time.
        /// </summary>
        private void Instance_LastUserAdded()
        {
            SendCommand(Constants.Commands.SEARCH_CHATS);
        }

        /// <summary>
        /// The status is written into the SkypeChat carried by the event. Only Group chats get a
        /// friendly-name request, and only Group chats are listed by getResults, which matches them
        /// by that name.
        /// </summary>
        private void Instance_ChatStatusReceived(ChatStatusCommandEventArgs e)
        {
            e.Chat.Status = e.Status;
            if (SkypeChat.ChatStatus.Group == e.Status)
                SendCommand(Constants.Commands.GET_CHAT_FRIENDLYNAME, e.Chat.Id);
        }

        /// <summary>
        /// The three user handlers below fill in fields of the SkypeUser carried by the event,
        /// completing what UserAddedReceived requested.
        /// </summary>
        private void Instance_UserOnlineStatusReceived(UserOnlineStatusCommandEventArgs e)
        {
            e.User.Status = e.OnlineStatus;
        }

        private void Instance_UserFullnameReceived(UserFullnameCommandEventArgs e)
        {
            e.User.FullName = e.Fullname;
        }

        private void Instance_UserDisplaynameReceived(UserDisplaynameCommandEventArgs e)
        {
            e.User.DisplayName = e.Displayname;
        }

        /// <summary>
        /// Until these replies arrive, a new user matches only by username and shows the offline
        /// icon, because its names are empty and its status is Unknown.
        /// </summary>
        private void Instance_UserAddedReceived(UserAddedCommandEventArgs e)
        {
            SendCommand(Constants.Commands.GET_USER_FULLNAME, e.User.Username);
            SendCommand(Constants.Commands.GET_USER_DISPLAYNAME, e.User.Username);
            SendCommand(Constants.Commands.GET_USER_ONLINESTATUS, e.User.Username);
        }

        private void Instance_ChatFriendlyNameReceived(ChatFriendlyNameCommandEventArgs e)
        {
            e.Chat.FriendlyName = e.FriendlyName;
        }

        /// <summary>
        /// A chat's status is requested first, and its friendly name is requested only once the
        /// status is Group.
        /// </summary>
        private void Instance_ChatAddedReceived(ChatAddedCommandEventArgs e)
        {
            SendCommand(Constants.Commands.GET_CHAT_STATUS, e.Chat.Id);
        }

        /// <summary>
        /// Reads only the first input's text. Null or all-space text gives no results. The query is
        /// lowercased because IsMatch lowercases only the stored names and compares ordinally, so "
        /// Ann " becomes "ann".
        /// </summary>
        public void getResults(List<IInputData> inputDataList, List<ICatItem> resultsList)
        {
            string query = inputDataList[0].getText();
            if (query == null)
                return;
            query = query.Trim();
            if (query.Length < 1)
                return;

            // Then, filter all users that match this query
            if (!this.attachedToSkype && null != this.Initialize)    // If the plugin is not attached to a Skype client
            {
                // Initialize is null until the commands thread subscribes to it, so a search that
                // runs earlier skips the retry.
                this.Initialize();
            }
            // Lowercase the query
            query = query.ToLower();

            // Search among users
            if (searchContacts)
            {
                // A user is listed when every query word is found in the same field, whether
                // username, full name or display name. For example, "ann lee" matches the full
                // name "Ann Lee" but not the username "alee". The full path is "Skype > " plus
                // ToString(), such as "Skype > Ann Lee (alee)", which launchItem parses back into
                // the username.
                foreach (var user in CommandsManager.Instance.friends.Values)
                    if (user.IsMatch(query, SkypeUser.MatchBy.Username)
                        || user.IsMatch(query, SkypeUser.MatchBy.FullName)
                        || user.IsMatch(query, SkypeUser.MatchBy.DisplayName))
                        resultsList.Add(m_catItemFactory.createCatItem(
                            String.Format("Skype > {0}", user), 
                            user.ToString(true), 
                            this.getID(), 
                            System.IO.Path.Combine(this.launchyIconsPath, user.GetIconName())));
            }

            // Group chats
            if (this.searchGroupChats)
            {
                foreach (var item in CommandsManager.Instance.chats)
                {
                    var chat = item.Value;
                    // For chats, both the path and the short name are FriendlyName, because
                    // launchItem finds a chat by comparing its name with the top result's short
                    // name.
                    if (chat.Status == SkypeChat.ChatStatus.Group
                        && chat.IsMatch(query))
                        resultsList.Add(m_catItemFactory.createCatItem(
                            String.Format("Skype > {0}", chat.FriendlyName), 
                            chat.FriendlyName, 
                            this.getID(), 
                            System.IO.Path.Combine(this.launchyIconsPath, Constants.Icons.GROUP)));
                } 
            }
        }

        /// <summary>
        /// The username parsed from the item's full path is tried first. For a chat item such as
        /// "Skype &gt; Team" it yields "Team", which normally matches no friend, so the lookup
        /// falls through to the chat whose FriendlyName equals the top result's short name. If
        /// neither is found, nothing is sent.
        /// </summary>
        public void launchItem(List<IInputData> inputDataList, ICatItem item)
        {
            // Uses the last input's top result, not the item passed in, for the chat-name
            // comparison.
            ICatItem topResult = inputDataList[inputDataList.Count - 1].getTopResult();
            string search = topResult.getShortName();

            // In order to call the correct callback, we need to get the username
            // of the user that we want to speak with. If this is a group chat, we need
            // to find the chat by its friendly name.

            // The username is extracted from the fullpath string.
            string username = GetUsernameFromFullPath(item.getFullPath());

            // Find an item with the matching username in the users list
            var user = CommandsManager.Instance.friends.Values.FirstOrDefault(usr => usr.Username == username);
            if (user != null)
            {
                // Call Skype to open a direct message box
                SendCommand(Constants.Commands.OPEN_CHAT, user.Username);
                SendCommand(Constants.Commands.OPEN_IM, user.Username);

                return;
            }

            var chat = CommandsManager.Instance.chats.Values.FirstOrDefault(cht => cht.FriendlyName == search);
            if (chat != null)
            {
                // Call Skype to open a group chat
                SendCommand(Constants.Commands.OPEN_CHAT, chat.Id);
                SendCommand(Constants.Commands.OPEN_IM, chat.Id);
            }
        }

        /// <summary>
        /// Takes the text inside the last parentheses after dropping the final character. Example:
        /// "Skype > Ann Lee (alee)" gives "alee". With no '(' the path is that of a contact with no
        /// names, "Skype > zed", and the text after the '>' is the username: "zed".
        /// </summary>
        private string GetUsernameFromFullPath(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                return string.Empty;

            if (fullPath.IndexOf('(') < 0)
                return fullPath.Substring(fullPath.IndexOf('>') + 1).Trim();
            fullPath = fullPath.Substring(0, fullPath.Length - 1);
            int start = fullPath.LastIndexOf('(') + 1;
            // This is reached when the only '(' was the final character, as in "Skype > x(", which
            // becomes "Skype > x" and has no '(' left.
            if (start == 0)
                return string.Empty;
            return fullPath.Substring(start, fullPath.Length - start);
        }

        /// <summary>
        /// Handlers on the commands thread and searches on the host's thread both send commands,
        /// and they share one Command object, so the lock keeps each id, text and send together.
        /// The id starts at 99, so the first command sent here carries 100. Sends do not block, so
        /// each answer comes back later through the Reply event.
        /// </summary>
        private void SendCommand(string commandText)
        {
            lock (commandLockObject)
            {
                // Increment the command Id
                Launchy2Skype.command.Id++;
                Launchy2Skype.command.Command = commandText;
                Launchy2Skype.command.Blocking = false;
                Launchy2Skype.command.Timeout = skype.Timeout;
                skype.SendCommand(Launchy2Skype.command);
            }
        }

        /// <summary>
        /// Fills the template's {0}; for example OPEN_CHAT with "alee" gives "OPEN CHAT alee".
        /// </summary>
        private void SendCommand(string commandText, string param1)
        {
            this.SendCommand(string.Format(commandText, param1));
        }

        private void SendCommand(string commandText, string param1, string param2)
        {
            this.SendCommand(string.Format(commandText, param1, param2));
        }

        public bool hasDialog()
        {
            return true;
        }

        /// <summary>
        /// Saved settings are reloaded every time the dialog opens, so edits from a cancelled
        /// dialog do not carry over. The widget's handle is returned for the host to embed.
        /// </summary>
        public IntPtr doDialog()
        {
            this.m_optionsWidget.Show();

            this.m_optionsWidget.SearchContacts = Properties.Settings.Default.SearchAmongContacts;
            this.m_optionsWidget.SearchGroups = Properties.Settings.Default.SearchAmongGroupChats;
            this.m_optionsWidget.ForceSkypeClientAttach = Properties.Settings.Default.ForceSkypeClientAttach;

            return this.m_optionsWidget.Handle;
        }

        /// <summary>
        /// Accepting updates the live fields at once and saves them; cancelling changes nothing. A
        /// newly forced attach takes effect at the next search made while detached.
        /// </summary>
        public void endDialog(bool acceptedByUser)
        {
            if (acceptedByUser)
            {
                // Save the config
                this.searchContacts = this.m_optionsWidget.SearchContacts;
                this.searchGroupChats = this.m_optionsWidget.SearchGroups;
                this.forceSkypeClientAttach = this.m_optionsWidget.ForceSkypeClientAttach;

                Properties.Settings.Default.SearchAmongContacts = this.searchContacts;
                Properties.Settings.Default.SearchAmongGroupChats = this.searchGroupChats;
                Properties.Settings.Default.ForceSkypeClientAttach = this.forceSkypeClientAttach;
                Properties.Settings.Default.Save();
            }
        }

        public void launchyShow()    // Do nothing
        {

        }

        public void launchyHide()    // Do nothing
        {

        }

        public void getLabels(List<IInputData> inputDataList)
        {
            return;
        }

        public void getCatalog(List<ICatItem> catalogItems)
        {
            // We do not have a catalog in this plugin
            return;
        }
        #endregion

        /// <summary>
        /// The host hashes this name into the plugin id in init.
        /// </summary>
        private string m_name = "Launchy2Skype";

        private IPluginHost m_pluginHost;
        private ICatItemFactory m_catItemFactory;
        private ILaunchyPaths m_launchyPaths;

        private OptionsWidget m_optionsWidget = new OptionsWidget();

        private string launchyIconsPath;
        private UInt32 m_id;
        private UInt32 m_labelHash;

        private bool searchContacts;
        private bool searchGroupChats;
        private bool forceSkypeClientAttach;

        /// <summary>
        /// init sets pluginInitialized under pluginInitializedLock, and internalInit sets
        /// attachedToSkype under attachedToSkypeLock.
        /// </summary>
        private bool pluginInitialized = false;
        private bool attachedToSkype = false;
        private static object attachedToSkypeLock = new object();
        private static object pluginInitializedLock = new object();


        /// <summary>
        /// Subscribed on the commands thread and raised from getResults; it stays null until that
        /// thread has run that far.
        /// </summary>
        private event Action Initialize;
        private System.Threading.Thread commandsThread;


        #region Skype4com related code

        /// <summary>
        /// Created on the commands thread but also used by SendCommand from the host's thread.
        /// </summary>
        private static SKYPE4COMLib.Skype skype;

        /// <summary>
        /// The single Command object reused by every SendCommand call; its Id keeps increasing
        /// across sends.
        /// </summary>
        public static SKYPE4COMLib.Command command = new SKYPE4COMLib.Command() { Id = 99 };

        /// <summary>
        /// Once set, it is never cleared, so SEARCH FRIENDS is sent at most once per plugin
        /// instance.
        /// </summary>
        private bool searchSent = false;

        private static object commandLockObject = new object();
        #endregion
    }
}
