// Stand-in for the host's other calls into a module, besides running a command: asking a command's
// state, sending a notification, idle time, and the preferences dialog with a module's options page.
//   Host.exe [--test-mode] <plug-in> <board.json> [<command> [parameters]]
//            [--state <command>] [--notify <type>:<code>] [--idle] [--options-page <name>] ...
// The command, when given and enabled, runs first; the flags then act in their order, then the client quits.
using System;
using System.Linq;
using System.Windows.Forms;
using DXP;

namespace Host
{
    /// <summary>
    /// Lets the host drive a loaded module through flags as well as commands. TryRun finds the
    /// first flag, runs any command given before it, and then acts on each flag in turn.
    /// OpenOptionsPage and CollectOptionsPage follow the preferences dialog's order of calls:
    /// SetStateControls when a page opens, then GetModified, GetStateControls and ClearModified on
    /// OK. ShowOptionsPage joins the two around a modal dialog.
    /// </summary>
    public static class HostActions
    {
        /// <summary>
        /// The first of these names found anywhere in args splits the command arguments from the
        /// flags.
        /// </summary>
        private static readonly string[] Flags = { "--state", "--notify", "--idle", "--options-page" };

        /// <summary>Runs the host when any of the flags is given; false otherwise.</summary>
        public static bool TryRun(string[] args, bool testMode, out int exitCode)
        {
            exitCode = 0;
            // With "p.dll b.json Cmd x --idle" this gives 4, so args[2] is the command and args[3]
            // its parameters. With "p.dll b.json --idle" it gives 2, and no command runs.
            var first = Array.FindIndex(args, a => Flags.Contains(a));
            if (first < 0)
            {
                return false;
            }

            // Every early return below keeps exit code 2, except a refused command, which gives 1.
            // Only a full run resets it to 0.
            exitCode = 2;
            // A flag at index 0 or 1 means the plug-in or the board argument is missing.
            if (first < 2)
            {
                Console.Error.WriteLine("usage: Host.exe [--test-mode] <plug-in assembly> <board.json> [<command> [parameters]] [--state <command>] [--notify <type>:<code>] [--idle] [--options-page <name>]");
                return true;
            }

            var client = Program.StartClient(args[1], testMode);
            // The options page calls below need a ServerModule, so a module of any other type
            // fails this cast.
            var module = (ServerModule)Program.LoadPlugin(client, args[0]);
            Console.WriteLine("loaded " + module.GetType().FullName);
            if (first > 2)
            {
                // Only args[3] is passed as parameters. When the first flag is at index 5 or
                // later, the arguments from index 4 up to that flag are ignored.
                if (!Session.BeforeCommand(client, args[2], first > 3 ? args[3] : ""))
                {
                    exitCode = 1;
                    return true;
                }

                if (!client.RunCommand(args[2], first > 3 ? args[3] : ""))
                {
                    Console.Error.WriteLine("no module registered the command " + args[2]);
                    return true;
                }

                Console.WriteLine("ran " + args[2]);
            }

            for (var i = first; i < args.Length; i++)
            {
                var flag = args[i];
                // --idle takes no value. Every other flag consumes the next argument, or an empty
                // string at the end, even when that argument is itself a flag name. Arguments that
                // match no flag fall through the switch and are ignored.
                var value = flag == "--idle" ? null : (++i < args.Length ? args[i] : "");
                switch (flag)
                {
                    case "--state":
                        PrintState(client, value);
                        break;
                    case "--notify":
                        // The last colon-separated part is the code, so the type may contain
                        // colons: "a:b:7" sends type "a:b" with code 7. A value without a colon
                        // gives an empty type, and int.Parse throws when the code is not a number.
                        var parts = value.Split(':');
                        var code = int.Parse(parts[parts.Length - 1]);
                        var type = string.Join(":", parts.Take(parts.Length - 1));
                        // With no current view, the document notification carries a null document.
                        client.SendNotification(type == "melnotro.dxp.document"
                            ? new DocumentNotification(code, client.CurrentView?.GetOwnerDocument())
                            : (INotification)new Notification(type, code));
                        Console.WriteLine("sent {0} {1}", type, code);
                        break;
                    case "--idle":
                        // The loop runs over a copy, so it does not see changes that
                        // ApplicationIdle makes to the module list.
                        foreach (var m in client.Modules.ToList())
                        {
                            m.ApplicationIdle();
                        }

                        Console.WriteLine("idle");
                        break;
                    case "--options-page":
                        // A missing page ends the run with exit code 2 and skips Session.Finish.
                        if (!ShowOptionsPage(module, value))
                        {
                            return true;
                        }

                        break;
                }
            }

            Session.Finish(client, testMode);
            exitCode = 0;
            return true;
        }

        private static void PrintState(Client client, string command)
        {
            var module = client.FindModuleForCommand(command);
            // An unknown command and a false result from GetCommandState both print "no such
            // command". The out values are printed only when the call succeeds.
            if (module == null || !module.CommandLauncher.GetCommandState(command, client.CurrentView, "", out var enabled, out var isChecked, out var visible))
            {
                Console.WriteLine("state {0}: no such command", command);
                return;
            }

            Console.WriteLine("state {0}: enabled={1} checked={2} visible={3}", command, enabled, isChecked, visible);
        }

        /// <summary>Creates the module's named page and loads it, as the preferences dialog does when it opens.</summary>
        public static IOptionsPage OpenOptionsPage(ServerModule module, string name)
        {
            var page = module.CreateOptionsPage(name);
            // A null page is not loaded; ShowOptionsPage reports it.
            page?.SetStateControls();
            return page;
        }

        /// <summary>Stores a changed page into the module's settings, as the dialog does on OK.</summary>
        public static bool CollectOptionsPage(IOptionsPage page)
        {
            // An unchanged page is left alone: its controls are not read back into the settings.
            if (!page.GetModified())
            {
                return false;
            }

            // The controls are stored first and the flag is cleared after, so GetModified gives
            // false until the page changes again.
            page.GetStateControls();
            page.ClearModified();
            return true;
        }

        /// <summary>Shows the page in a preferences dialog; OK collects it, "Defaults" resets it.</summary>
        private static bool ShowOptionsPage(ServerModule module, string name)
        {
            var page = OpenOptionsPage(module, name);
            if (page == null)
            {
                Console.Error.WriteLine("no options page " + name);
                return false;
            }

            var form = page.GetForm();
            // A Form can be added to another form's Controls only when it is not top-level.
            form.TopLevel = false;
            form.FormBorderStyle = FormBorderStyle.None;
            form.Dock = DockStyle.Fill;
            var dialog = new Form { Text = "Preferences - " + name, ClientSize = new System.Drawing.Size(300, 380) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var defaults = new Button { Text = "Defaults" };
            // Defaults resets the page in place and leaves the dialog open.
            defaults.Click += (s, e) => page.SetDefaultState();
            // With right-to-left flow, the first button sits rightmost, so the order on screen
            // reads Defaults, OK, Cancel.
            buttons.Controls.AddRange(new Control[] { new Button { Text = "Cancel", DialogResult = DialogResult.Cancel }, ok, defaults });
            // The fill control is added first, so docking lays out the bottom button row before
            // it, and the page fills only the space above.
            dialog.Controls.Add(form);
            dialog.Controls.Add(buttons);
            dialog.AcceptButton = ok;
            // A modal dialog disables the other open forms, the page among them.
            dialog.Shown += (s, e) => form.Enabled = true;
            form.Show();
            PrintPage("opened", page);
            // Cancel or closing the window skips collecting, so the "closed" print can still show
            // modified=true.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Console.WriteLine("options page {0}: {1}, notification code {2}", name,
                    CollectOptionsPage(page) ? "stored" : "unchanged", page.GetNotificationCode());
            }

            PrintPage("closed", page);
            return true;
        }

        private static void PrintPage(string when, IOptionsPage page)
        {
            Console.WriteLine("options page {0}: modified={1}", when, page.GetModified());
            // Only check boxes placed directly on the page's form are printed, in reverse of their
            // Controls order.
            foreach (var box in page.GetForm().Controls.OfType<CheckBox>().Reverse())
            {
                Console.WriteLine("  {0}: checked={1} enabled={2}", box.Text, box.Checked, box.Enabled);
            }
        }
    }
}
