// Stand-in for the user at the host's panels, after the command has shown them:
//   --press=<text>  clicks the button with that text on a shown form, in the order given; a button
//                   that disables itself (as a panel's Run does) is waited for until it is enabled
//                   again; then the texts of the labels beside it are printed.
//   --file=<path>   is the answer to the next file dialog (open or save), typed into its file name box
//                   and accepted. With --file given, a file dialog with no answer left is cancelled.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Host
{
    public static class PanelPresses
    {
        private static readonly Queue<string[]> answers = new Queue<string[]>();
        private static readonly List<string> presses = new List<string>();
        private static System.Windows.Forms.Timer dialogTimer;
        private static Thread dialogThread;

        /// <summary>Takes --press and --file out of the arguments and returns the rest.</summary>
        public static string[] TakeOptions(string[] args)
        {
            presses.AddRange(args.Where(a => a.StartsWith("--press=")).Select(a => a.Substring(8)));
            var files = args.Where(a => a.StartsWith("--file=")).Select(a => a.Substring(7)).ToList();
            if (files.Count > 0)
            {
                // Watching for dialogs needs a display: only a run that answers them watches.
                AnswerFileDialogs(files);
            }
            if (presses.Count > 0)
            {
                var pressTimer = new System.Windows.Forms.Timer { Interval = 50 };
                pressTimer.Tick += (s, e) =>
                {
                    pressTimer.Stop();
                    PressAll();
                };
                pressTimer.Start();
            }

            return args.Where(a => !a.StartsWith("--press=") && !a.StartsWith("--file=")).ToArray();
        }

        private static void PressAll()
        {
            foreach (var text in presses)
            {
                if (!Press(text, TimeSpan.FromMinutes(10)))
                {
                    Console.Error.WriteLine("no enabled button " + text);
                    break;
                }
            }
        }

        /// <summary>Queues answers for the next file dialogs, one file each, which are watched for from now on.</summary>
        public static void AnswerFileDialogs(IEnumerable<string> paths)
        {
            foreach (var path in paths)
            {
                answers.Enqueue(new[] { System.IO.Path.GetFullPath(path) });
            }

            WatchFileDialogs();
        }

        /// <summary>Queues the files picked together in the next file dialog, which is watched for from now on.</summary>
        public static void AnswerFileDialog(params string[] files)
        {
            answers.Enqueue(files.Select(System.IO.Path.GetFullPath).ToArray());
            WatchFileDialogs();
        }

        private static void WatchFileDialogs()
        {
            // Mono's file dialog opens in the desktop folder and stops on a message box where it is missing.
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            // A form's timer ticks on the thread that made it, which must be the one whose dialogs show.
            if (dialogTimer == null || dialogThread != Thread.CurrentThread)
            {
                dialogTimer?.Dispose();
                dialogThread = Thread.CurrentThread;
                dialogTimer = new System.Windows.Forms.Timer { Interval = 100 };
                dialogTimer.Tick += (s, e) => AnswerOpenDialog();
                dialogTimer.Start();
            }
        }

        private static void AnswerOpenDialog()
        {
            var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().FullName.Contains("CommonDialog"));
            if (dialog == null)
            {
                return;
            }

            var buttons = PanelActions.All(dialog).OfType<Button>().ToList();
            if (answers.Count == 0)
            {
                buttons.First(b => b.Text == "Cancel").PerformClick();
                return;
            }

            var files = answers.Dequeue();
            var path = files.Length == 1 ? files[0] : string.Join(" ", files.Select(f => "\"" + f + "\""));
            Console.WriteLine("[file dialog] " + dialog.Text + ": " + path);
            PanelActions.All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("*")).Text = path;
            buttons.First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
        }

        /// <summary>The enabled button with the text on a shown form; null when there is none.</summary>
        public static Button FindButton(string text)
        {
            return Application.OpenForms.Cast<Form>().Where(f => f.Visible).SelectMany(PanelActions.All).OfType<Button>()
                .FirstOrDefault(b => b.Text == text && b.Enabled && b.Visible);
        }

        /// <summary>Clicks the enabled button with the text on a shown form and waits while it is disabled; false when there is none.</summary>
        public static bool Press(string text, TimeSpan timeout)
        {
            var button = FindButton(text);
            if (button == null)
            {
                return false;
            }

            Press(button, timeout);
            return true;
        }

        /// <summary>Clicks the button and waits while it is disabled; then prints the labels beside it.</summary>
        public static void Press(Button button, TimeSpan timeout)
        {
            Console.WriteLine("[press] " + button.Text);
            button.PerformClick();
            var clock = Stopwatch.StartNew();
            while (!button.Enabled && clock.Elapsed < timeout)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }

            foreach (var label in button.Parent.Controls.OfType<Label>())
            {
                Console.WriteLine("[panel] " + label.Text);
            }
        }
    }
}
