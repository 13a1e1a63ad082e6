/*
 * Holds a chat's id, friendly name and status, and tests a search query against the friendly name.
 */
using System;

namespace Launchy2Skype.SkypeDTO
{
    public class SkypeChat
    {
        private static readonly string[] querySplitStrings = new[] { " " };
        public enum ChatStatus
        {
            Dialog = 1,
            Group,
            Unsubscribed
        }
        public string Id { get; set; }
        public string FriendlyName { get; set; }
        public ChatStatus Status { get; set; }

        public SkypeChat()
        {
            Id = string.Empty;
            FriendlyName = string.Empty;
            Status = ChatStatus.Unsubscribed;
        }
        public bool IsMatch(string query)
        {
            var queryTerms = query.Split(querySplitStrings, StringSplitOptions.RemoveEmptyEntries);
            foreach (var term in queryTerms)
            {
                // Every space-separated term must occur in the lowercased name, but terms are not
                // lowercased: "proj" matches "My Project" while "Proj" does not, and an empty or
                // all-space query matches every chat.
                if (FriendlyName.ToLower().IndexOf(term, StringComparison.Ordinal) < 0) return false;
            }
            return true;
        }
    }
}
