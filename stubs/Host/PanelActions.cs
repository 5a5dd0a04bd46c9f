// Stand-in for the host opening a plug-in's panel by its types and for the user working in it: the
// host creates the form and its view, registers and shows the view and passes it the document
// notifications it sends; the user's steps then act in their order, and the panel is printed after
// each one.
//   Host.exe [--test-mode] <plug-in> <board.json> --panel <view type>=<form type> [steps]
//   steps: --pick <file>[|<file>...]   answers the next file dialog
//          --click <button text>       --select <row>[,<row>...]   --check <row>   --uncheck <row>
//          --type <text>               (into the panel's text box)
//          --wait <button text>        (until that button is enabled)   --sleep <seconds>
//          --open-doc <board>          (opens it as the current document: notification 3)
//          --close-doc <board>         (closes it: notification 19)
//          --print <panel caption>     (prints another panel)
//          --press <panel caption>:<button text>   (clicks it on another panel, as --press= does)
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Host
{
    public static class PanelActions
    {
        /// <summary>Runs the host with a panel when --panel is given; false otherwise.</summary>
        public static bool TryRun(string[] args, bool testMode, out int exitCode)
        {
            exitCode = 2;
            var at = Array.IndexOf(args, "--panel");
            if (at < 0)
            {
                return false;
            }

            if (at != 2 || args.Length < 4)
            {
                Console.Error.WriteLine("usage: Host.exe [--test-mode] <plug-in assembly> <board.json> --panel <view type>=<form type> [steps]");
                return true;
            }

            var client = Program.StartClient(args[1], testMode);
            Console.WriteLine("loaded " + Program.LoadPlugin(client, args[0]).GetType().FullName);
            var view = OpenPanel(client, args[0], args[3]);
            Print(view);
            for (var i = 4; i + 1 < args.Length; i += 2)
            {
                Console.WriteLine("> {0} {1}", args[i], args[i + 1]);
                if (!Step(client, view, args[i], args[i + 1]))
                {
                    return true;
                }

                Print(args[i] == "--print" || args[i] == "--press" ? Panel(client, args[i + 1].Split(':')[0]) : view);
            }

            Session.Finish(client, testMode);
            exitCode = 0;
            return true;
        }

        /// <summary>Creates the form and the view by their type names, registers the view and shows it.</summary>
        public static DXP.ServerPanelView OpenPanel(DXP.Client client, string assemblyPath, string types)
        {
            var assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
            var names = types.Split('=');
            var form = Activator.CreateInstance(assembly.GetType(names[1], true));
            var name = names[0].Substring(names[0].LastIndexOf('.') + 1);
            var view = (DXP.ServerPanelView)Activator.CreateInstance(assembly.GetType(names[0], true), form, name, name);
            client.AddServerView(view);
            view.Show();
            return view;
        }

        /// <summary>Sends a document notification to the modules and to the panel the host opened.</summary>
        public static void Notify(DXP.Client client, DXP.ServerPanelView view, int code, DXP.IServerDocument document)
        {
            var notification = new DXP.DocumentNotification(code, document);
            client.SendNotification(notification);
            view.ReceiveNotification(notification);
        }

        private static DXP.ServerPanelView Panel(DXP.Client client, string caption)
        {
            return client.ServerViews.OfType<DXP.ServerPanelView>().First(v => v.Caption == caption);
        }

        private static bool Step(DXP.Client client, DXP.ServerPanelView view, string step, string value)
        {
            var controls = All(view.Frm).ToList();
            var list = controls.OfType<ListView>().FirstOrDefault();
            switch (step)
            {
                case "--pick":
                    PanelPresses.AnswerFileDialog(value.Split('|'));
                    break;
                case "--click":
                    var button = controls.OfType<Button>().FirstOrDefault(b => b.Text == value);
                    if (button == null || !button.Enabled)
                    {
                        Console.Error.WriteLine("no enabled button " + value);
                        return false;
                    }

                    button.PerformClick();
                    break;
                case "--select":
                    list.SelectedItems.Clear();
                    foreach (var row in value.Split(','))
                    {
                        list.Items[int.Parse(row)].Selected = true;
                    }

                    break;
                case "--check":
                case "--uncheck":
                    list.Items[int.Parse(value)].Checked = step == "--check";
                    break;
                case "--type":
                    controls.OfType<TextBox>().First().Text = value;
                    break;
                case "--wait":
                    var watch = Stopwatch.StartNew();
                    while (!controls.OfType<Button>().First(b => b.Text == value).Enabled && watch.Elapsed.TotalSeconds < 120)
                    {
                        Pump(50);
                    }

                    break;
                case "--sleep":
                    Pump(double.Parse(value) * 1000);
                    break;
                case "--open-doc":
                    Notify(client, view, 3, client.OpenDocument("PCB", value));
                    break;
                case "--close-doc":
                    var document = client.GetDocumentByPath(value);
                    client.CloseDocument(document);
                    Notify(client, view, 19, document);
                    break;
                case "--print":
                    break;
                case "--press":
                    var target = value.Split(':');
                    PanelPresses.Press(All(Panel(client, target[0]).Frm).OfType<Button>().First(b => b.Text == target[1]), TimeSpan.FromMinutes(10));
                    break;
                default:
                    Console.Error.WriteLine("unknown step " + step);
                    return false;
            }

            Pump(100);
            return true;
        }

        /// <summary>Lets the forms work for a while, as the host's message loop does.</summary>
        public static void Pump(double milliseconds)
        {
            var watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            while (watch.ElapsedMilliseconds < milliseconds);
        }

        /// <summary>Every control inside the parent, at any depth.</summary>
        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var inner in All(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>Prints what the panel shows: lists, boxes, progress and buttons.</summary>
        public static void Print(DXP.ServerPanelView view)
        {
            Console.WriteLine("[{0}]{1}", view.Caption, view.Frm.Enabled ? "" : " (disabled)");
            foreach (var control in All(view.Frm).Where(c => c.Visible))
            {
                switch (control)
                {
                    case ListView list:
                        foreach (ListViewItem row in list.Items)
                        {
                            Console.WriteLine("  {0}{1} {2}", row.Selected ? ">" : " ", list.CheckBoxes ? (row.Checked ? "[x]" : "[ ]") : "",
                                string.Join(" | ", row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
                        }

                        break;
                    case CheckedListBox box:
                        Console.WriteLine("  {0}", string.Join(", ", box.Items.Cast<object>().Select((o, i) => (box.GetItemChecked(i) ? "[x]" : "[ ]") + o)));
                        break;
                    case TextBox box:
                        Console.WriteLine("  text: " + box.Text);
                        break;
                    case ProgressBar bar:
                        Console.WriteLine("  progress: {0}%", bar.Value);
                        break;
                }
            }

            Console.WriteLine("  buttons: " + string.Join(" ", All(view.Frm).OfType<Button>().Select(b => b.Enabled ? b.Text : "(" + b.Text + ")")));
        }
    }
}
