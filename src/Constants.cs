/*
 * Holds the Skype API command texts the plugin sends and the presence icon file names it shows.
 * Templates with {0} are filled by the one-parameter SendCommand with a username or chat id. Icon
 * names are joined to Launchy's icons path.
 */
namespace Launchy2Skype
{
    public static class Constants
    {
        /// <summary>
        /// GET_SKYPEVERSION is sent directly by internalInit and all the others go through
        /// SendCommand, so only it goes out without a fresh command id.
        /// </summary>
        public static class Commands
        {
            public const string SEARCH_FRIENDS = "SEARCH FRIENDS";
            public const string SEARCH_CHATS = "SEARCH CHATS";
            /// <summary>
            /// OPEN_CHAT and OPEN_IM are always sent as a pair with the same argument, for example
            /// "OPEN CHAT alee" then "OPEN IM alee".
            /// </summary>
            public const string OPEN_CHAT = "OPEN CHAT {0}";
            public const string OPEN_IM = "OPEN IM {0}";
            public const string GET_USER = "GET USER";
            public const string GET_USER_ONLINESTATUS = "GET USER {0} ONLINESTATUS";
            public const string GET_USER_FULLNAME = "GET USER {0} FULLNAME";
            public const string GET_USER_DISPLAYNAME = "GET USER {0} DISPLAYNAME";
            public const string GET_CHAT = "GET CHAT {0}";
            public const string GET_CHAT_FRIENDLYNAME = "GET CHAT {0} FRIENDLYNAME";
            public const string GET_CHAT_STATUS = "GET CHAT {0} STATUS";
            public const string GET_SKYPEVERSION = "GET SKYPEVERSION";
        }

        /// <summary>
        /// SkypeUser.GetIconName picks one of the first four by online status, and getResults uses
        /// GROUP for every group chat.
        /// </summary>
        public static class Icons
        {
            public const string ONLINE = "PresenceOnline_32x32.ico";
            public const string OFFLINE = "PresenceOffline_32x32.ico";
            public const string AWAY = "PresenceAway_32x32.ico";
            public const string DONOTDISTURB = "PresenceDoNotDisturb_32x32.ico";
            public const string GROUP = "PresenceGroup_32x32.ico";
        }
    }
}
