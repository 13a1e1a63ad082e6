/*
 * Drives the plug-in from the console the way the launcher would. It creates the plug-in, gives it
 * an in-process host, then reads standard input line by line. A number within range launches that
 * entry of the last result list. "options" shows the plug-in's settings widget. Any other line
 * becomes a new query, and its results replace the list and are printed. The query text and result
 * list carry over between loop turns, so a launch always pairs the chosen item with the query that
 * produced it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using LaunchySharp;

namespace Launchy2Skype.Example
{
    /// <summary>
    /// Does the launcher's part for the plug-in: hands it a host, sends it what is typed on standard
    /// input as queries, launches a numbered result and shows the options dialog.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The global:: prefix is needed because, inside namespace Launchy2Skype.Example, a
            // bare Launchy2Skype.Launchy2Skype would find the type Launchy2Skype first and then
            // look for a nested member of that type.
            var plugin = new global::Launchy2Skype.Launchy2Skype();
            // The host is handed over before any other call on the plug-in.
            plugin.init(new Host());
            Console.WriteLine("{0} (id {1})", plugin.getName(), plugin.getID());
            Console.WriteLine("Type a query, the number of a result to open it, or \"options\".");

            // Starts empty, so a number typed before any query fails the range check and is sent
            // as query text instead.
            var results = new List<ICatItem>();
            string query = null;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                int number;
                // With three results, "2" launches the second one, while "0", "4" or "-1" fall
                // through to the last branch and become a new query.
                if (int.TryParse(line, out number) && number >= 1 && number <= results.Count)
                {
                    var item = results[number - 1];
                    plugin.launchItem(new List<IInputData> { new InputData(query, item) }, item);
                }
                else if (line == "options")
                {
                    // The handle from doDialog goes to ShowOptions, and the user's OK or Cancel
                    // goes back through endDialog.
                    if (plugin.hasDialog())
                        plugin.endDialog(ShowOptions(plugin.doDialog()));
                }
                else
                {
                    query = line;
                    // A fresh list, so entries from an earlier query cannot show up under the new
                    // numbering.
                    results = new List<ICatItem>();
                    plugin.getResults(new List<IInputData> { new InputData(query, null) }, results);
                    for (int i = 0; i < results.Count; i++)
                    {
                        // This cast throws InvalidCastException for any item that was not made by
                        // Host.createCatItem.
                        var item = (CatItem)results[i];
                        Console.WriteLine("{0}. {1} | {2} | {3}", i + 1, item.FullPath, item.ShortName, item.IconPath);
                    }
                }
            }
            // The plug-in's commands thread keeps a message loop running.
            Environment.Exit(0);
        }

        /// <summary>The plug-in's widget in a small window with OK and Cancel; true for OK.</summary>
        private static bool ShowOptions(IntPtr handle)
        {
            // The handle must belong to a Windows Forms control in this process; otherwise
            // FromHandle returns null and widget.Size below fails.
            var widget = Control.FromHandle(handle);
            // Right-to-left flow puts Cancel, added first, at the right edge with OK to its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // The client area starts at the widget's own size and then grows by the button row, so
            // the widget is not squeezed.
            var form = new Form { Text = "Launchy2Skype options", AcceptButton = ok, CancelButton = cancel, ClientSize = widget.Size };
            widget.Dock = DockStyle.Fill;
            // Docking is laid out from the back of the z-order, so the button panel, added last,
            // claims the bottom strip before the widget fills what remains.
            form.Controls.Add(widget);
            form.Controls.Add(buttons);
            form.Height += buttons.Height;
            // Enter and Escape map to OK and Cancel through AcceptButton and CancelButton; closing
            // the window counts as Cancel.
            bool accepted = form.ShowDialog() == DialogResult.OK;
            // The widget belongs to the plug-in and is shown again next time: keep it from the form's disposal.
            form.Controls.Remove(widget);
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            form.Dispose();
            return accepted;
        }

        private class Host : IPluginHost, ICatItemFactory, ILaunchyPaths
        {
            public ICatItemFactory catItemFactory() { return this; }

            public ILaunchyPaths launchyPaths() { return this; }

            public uint hash(string str)
            {
                // Starts at 5381 and, for each character, multiplies by 33 and adds the character
                // code, wrapping on overflow in the default unchecked context; for "a" that gives
                // 5381 × 33 + 97 = 177670.
                uint hash = 5381;
                foreach (char c in str)
                    hash = hash * 33 + c;
                return hash;
            }

            public ICatItem createCatItem(string fullPath, string shortName, uint pluginId, string iconPath)
            {
                return new CatItem { FullPath = fullPath, ShortName = shortName, PluginId = pluginId, IconPath = iconPath };
            }

            /// <summary>The repository's icons/ folder, four levels above example/bin/Debug/net48/.</summary>
            public string getIconsPath()
            {
                return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "icons"));
            }
        }

        private class CatItem : ICatItem
        {
            public string FullPath, ShortName, IconPath;
            public uint PluginId;

            public string getShortName() { return ShortName; }

            public string getFullPath() { return FullPath; }
        }

        private class InputData : IInputData
        {
            private readonly string text;
            private readonly ICatItem topResult;

            public InputData(string text, ICatItem topResult)
            {
                this.text = text;
                this.topResult = topResult;
            }

            public string getText() { return text; }

            public ICatItem getTopResult() { return topResult; }
        }
    }
}
