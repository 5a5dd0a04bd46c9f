// Stand-in for the rest of a host session around the one command: documents opened besides the
// board (--open=KIND:path, each becomes the current one), the command's state asked before it
// runs (a disabled command does not run), the board points a user will pick (--choose=X,Y in mils,
// in order), document notifications sent after it
// (--notify=CODE[:path], about that document or the current one), the panels it showed kept on
// screen until closed (in test mode only long enough to paint), then the client quits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Host
{
    public static class Session
    {
        private static readonly List<string> opens = new List<string>();
        private static readonly List<string> notifies = new List<string>();
        private static readonly List<string> chooses = new List<string>();

        /// <summary>Takes this session's options out of the arguments and returns the rest.</summary>
        public static string[] TakeOptions(string[] args)
        {
            opens.AddRange(args.Where(a => a.StartsWith("--open=")).Select(a => a.Substring(7)));
            notifies.AddRange(args.Where(a => a.StartsWith("--notify=")).Select(a => a.Substring(9)));
            chooses.AddRange(args.Where(a => a.StartsWith("--choose=")).Select(a => a.Substring(9)));
            return args.Where(a => !a.StartsWith("--open=") && !a.StartsWith("--notify=") && !a.StartsWith("--choose=")).ToArray();
        }

        /// <summary>Opens the extra documents, then asks the command's state; true when it is enabled.</summary>
        public static bool BeforeCommand(DXP.Client client, string command, string parameters)
        {
            foreach (var open in opens)
            {
                var pair = open.Split(new[] { ':' }, 2);
                client.OpenDocument(pair[0], pair[1]);
            }

            var board = PCB.GlobalVars.PCBServer.GetCurrentPCBBoard() as PCB.PcbBoard;
            foreach (var point in chooses.Select(c => c.Split(',').Select(v => PCB.PcbBoard.ToUnits(double.Parse(v, System.Globalization.CultureInfo.InvariantCulture))).ToArray()))
            {
                board?.ChosenLocations.Enqueue(new System.Drawing.Point(point[0], point[1]));
            }

            var module = client.FindModuleForCommand(command);
            if (module == null || !module.CommandLauncher.GetCommandState(command, client.GetCurrentView(), parameters, out var enabled))
            {
                return true;
            }

            Console.WriteLine("state of {0}: {1}", command, enabled ? "enabled" : "disabled");
            return enabled;
        }

        /// <summary>Sends the notifications, keeps the shown panels up, then quits the client.</summary>
        public static void Finish(DXP.Client client, bool testMode)
        {
            foreach (var notify in notifies)
            {
                var pair = notify.Split(new[] { ':' }, 2);
                var document = pair.Length > 1 ? client.OpenDocument("PCB", pair[1]) : client.GetCurrentView()?.GetOwnerDocument();
                Console.WriteLine("notification {0} about {1}", pair[0], document?.GetFileName());
                client.SendNotification(new DXP.DocumentNotification(int.Parse(pair[0]), document));
            }

            var panels = client.ServerViews.OfType<DXP.ServerPanelView>().Where(v => v.Frm.Visible).ToList();
            foreach (var panel in panels)
            {
                Console.WriteLine("panel shown: " + panel.Caption);
            }

            if (panels.Count > 0 && testMode)
            {
                PanelActions.Pump(500);
            }
            else if (panels.Count > 0)
            {
                var context = new ApplicationContext();
                foreach (var panel in panels)
                {
                    panel.Frm.FormClosed += (s, e) =>
                    {
                        if (panels.All(p => !p.Frm.Visible || p.Frm.IsDisposed))
                        {
                            context.ExitThread();
                        }
                    };
                }

                Application.Run(context);
            }

            client.Quit();
            Console.WriteLine("quit");
        }
    }
}
