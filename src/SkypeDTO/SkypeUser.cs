/*
 * Holds one Skype contact, whose names and online status are filled in one by one as replies
 * arrive. It formats the contact for display, picks its presence icon and matches lowercase search
 * queries against one name field at a time.
 */
using System;

namespace Launchy2Skype.SkypeDTO
{
    public class SkypeUser
    {
        /// <summary>
        /// Strings start empty rather than null, because IsMatch calls ToLower on all three and the
        /// display logic tests them for emptiness.
        /// </summary>
        public SkypeUser()
        {
            this.Status = OnlineStatus.Unknown;
            this.Username = string.Empty;
            this.FullName = string.Empty;
            this.DisplayName = string.Empty;
        }

        public OnlineStatus Status { get; set; }

        public string Username { get; set; }

        public string FullName { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Unknown, Offline and any unlisted value all give the offline icon, and NotAvailable
        /// shares the Away icon.
        /// </summary>
        public string GetIconName()
        {
            switch (this.Status)
            {
                case OnlineStatus.Online:
                    return Constants.Icons.ONLINE;
                case OnlineStatus.Unknown:
                    return Constants.Icons.OFFLINE;
                case OnlineStatus.Away:
                case OnlineStatus.NotAvailable:
                    return Constants.Icons.AWAY;
                case OnlineStatus.DoNotDisturb:
                    return Constants.Icons.DONOTDISTURB;
                default:
                    return Constants.Icons.OFFLINE;
            }
        }

        /// <summary>
        /// Prefers the display name and falls back to the full name, which may itself still be
        /// empty.
        /// </summary>
        public string NameForDisplay
        {
            get
            {
                return string.IsNullOrEmpty(this.DisplayName) ? this.FullName : this.DisplayName;
            }
        }

        /// <summary>
        /// Gives "Ann Lee (alee)" when a name is known and just "alee" otherwise. launchItem parses
        /// the username back out of this format.
        /// </summary>
        public override string ToString()
        {
            string nameForDisplay = this.NameForDisplay;

            if (string.IsNullOrEmpty(nameForDisplay))
                return Username;
            else
                return string.Format("{0} ({1})", nameForDisplay, Username);
        }

        /// <summary>
        /// The short form drops the username whenever a name is known: "Ann Lee" or, with no names,
        /// "alee".
        /// </summary>
        public string ToString(bool shortName)
        {
            if (!shortName)
                return this.ToString();

            if (!string.IsNullOrEmpty(NameForDisplay))
                return NameForDisplay;

            return Username;
        }

        public enum MatchBy
        {
            Username,
            FullName,
            DisplayName
        }

        private static string[] querySplitStrings = new string[] { " " };

        /// <summary>
        /// The query must already be lowercase, because only the stored field is lowercased before
        /// the ordinal comparison. It is split on spaces, and every word must be a substring of the
        /// chosen field. For example, "ann le" against the full name "ann lee" gives true, while
        /// against the display name "annie" it gives false because "le" is missing. A query with no
        /// words returns true.
        /// </summary>
        public bool IsMatch(string query, MatchBy matchBy)
        {
            var querySplit = query.Split(querySplitStrings, StringSplitOptions.RemoveEmptyEntries);
            
            var username = this.Username.ToLower();
            var fullname = this.FullName.ToLower();
            var displayName = this.DisplayName.ToLower();

            foreach (string queryPart in querySplit)
            {
                switch (matchBy)
                {
                    case MatchBy.Username:
                        if (username.IndexOf(queryPart, StringComparison.Ordinal) < 0)
                            return false;
                        break;
                    case MatchBy.FullName:
                        // An empty full name or display name never matches a word, so users whose
                        // names have not arrived yet match only by username.
                        if (fullname == string.Empty || fullname.IndexOf(queryPart, StringComparison.Ordinal) < 0)
                            return false;
                        break;
                    case MatchBy.DisplayName:
                        if (displayName == string.Empty || displayName.IndexOf(queryPart, StringComparison.Ordinal) < 0)
                            return false;
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Unknown is what the constructor assigns until an online-status reply sets the real
        /// value.
        /// </summary>
        public enum OnlineStatus
        {
            Online,
            Offline,
            Away,
            NotAvailable,
            DoNotDisturb,
            Unknown
        }
    }
}
