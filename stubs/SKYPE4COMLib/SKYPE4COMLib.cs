// Stand-in for the Skype4COM library (namespace SKYPE4COMLib) together with the Skype desktop
// client behind it, neither of which can be had here. The client's data is a plain text file named
// by the environment variable SKYPE_CONTACTS, one property a line in the client's reply form, e.g.
// "USER alee FULLNAME Ann Lee", "CHAT #alee/$bsmith;4f2a STATUS MULTI_SUBSCRIBED", "SKYPEVERSION 6.0".
// Every command is answered at once through the Reply event.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SKYPE4COMLib
{
    /// <summary>A command for the client and, once answered, its reply.</summary>
    [ComImport, Guid("8af23c52-51ae-4307-924a-032e7b6bdb2c"), CoClass(typeof(CommandClass))]
    public interface Command
    {
        int Id { get; set; }
        string Command { get; set; }
        bool Blocking { get; set; }
        int Timeout { get; set; }
        string Reply { get; set; }
    }

    public class CommandClass : Command
    {
        public int Id { get; set; }
        public string Command { get; set; }
        public bool Blocking { get; set; }
        public int Timeout { get; set; }
        public string Reply { get; set; }
    }

    public delegate void ReplyEventHandler(Command pCommand);

    public interface Skype
    {
        int Timeout { get; set; }
        Client Client { get; }
        void Attach(int Protocol, bool Wait);
        void SendCommand(Command pCommand);
        event ReplyEventHandler Reply;
    }

    /// <summary>The client program: it runs when its data file is there.</summary>
    public class Client
    {
        public bool IsRunning
        {
            get { return File.Exists(Environment.GetEnvironmentVariable("SKYPE_CONTACTS") ?? string.Empty); }
        }
    }

    public class SkypeClass : Skype
    {
        private readonly Client client = new Client();

        public SkypeClass()
        {
            Timeout = 30000;
        }

        public int Timeout { get; set; }

        public Client Client
        {
            get { return client; }
        }

        public event ReplyEventHandler Reply;

        public void Attach(int Protocol, bool Wait)
        {
            if (!client.IsRunning)
                throw new COMException("The Skype client is not running.");
        }

        /// <summary>
        /// A command with a non-zero Id goes out as "#Id text" and its reply comes back as
        /// "#Id reply"; with Id 0 neither carries a prefix.
        /// </summary>
        public void SendCommand(Command pCommand)
        {
            string prefix = pCommand.Id == 0 ? string.Empty : "#" + pCommand.Id + " ";
            Command answer = new CommandClass
            {
                Id = pCommand.Id,
                Command = prefix + pCommand.Command,
                Reply = prefix + Answer(pCommand.Command)
            };
            if (Reply != null)
                Reply(answer);
        }

        private string Answer(string text)
        {
            var lines = ReadLines();
            if (text == "SEARCH FRIENDS")
                return "USERS " + string.Join(", ", ObjectIds(lines, "USER"));
            if (text == "SEARCH CHATS")
                return "CHATS " + string.Join(", ", ObjectIds(lines, "CHAT"));
            if (text.StartsWith("GET "))
            {
                string words = text.Substring(4);
                return lines.FirstOrDefault(line => line.StartsWith(words + " ")) ?? words + " ";
            }
            if (text.StartsWith("OPEN CHAT ") || text.StartsWith("OPEN IM "))
            {
                Console.WriteLine("Skype client opened: " + text.Substring(5));
                return text;
            }
            return "ERROR 2 Unknown command";
        }

        private List<string> ReadLines()
        {
            if (!client.IsRunning)
                return new List<string>();
            return File.ReadAllLines(Environment.GetEnvironmentVariable("SKYPE_CONTACTS")).Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
        }

        /// <summary>The ids of the file's objects of one kind, in the order they first appear.</summary>
        private static IEnumerable<string> ObjectIds(List<string> lines, string kind)
        {
            return lines.Select(line => line.Split(' '))
                .Where(words => words.Length > 2 && words[0] == kind)
                .Select(words => words[1])
                .Distinct();
        }
    }
}
