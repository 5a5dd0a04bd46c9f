// Stand-in for the host opening one of a plug-in's dialogs: loads the plug-in as the host does,
// creates the named form from its assembly and shows it as a dialog (in test mode only long enough
// to paint, then closes it), and prints the events the form raised and what its controls hold.
//   Host.exe [--test-mode] <plug-in assembly> <board.json> --dialog <form type name>
using System;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;

namespace Host
{
    public static class Dialogs
    {
        public static bool TryRun(string[] args, bool testMode, out int exitCode)
        {
            exitCode = 0;
            if (args.Length < 4 || args[2] != "--dialog")
            {
                return false;
            }

            var client = Program.StartClient(args[1], testMode);
            var module = Program.LoadPlugin(client, args[0]);
            var form = (Form)Activator.CreateInstance(module.GetType().Assembly.GetType(args[3], true));
            foreach (var e in form.GetType().GetEvents(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                var parameters = e.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
                var report = Expression.Call(typeof(Dialogs).GetMethod(nameof(Raised), BindingFlags.NonPublic | BindingFlags.Static), Expression.Constant(e.Name),
                    Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
                e.AddEventHandler(form, Expression.Lambda(e.EventHandlerType, report, parameters).Compile());
            }

            Console.WriteLine("dialog shown: " + form.Text);
            if (testMode)
            {
                form.Show();
                PanelActions.Pump(500);

                Print(form);
                form.Close();
            }
            else
            {
                form.ShowDialog();
                Print(form);
            }

            client.Quit();
            return true;
        }

        private static void Raised(string name, object[] args)
        {
            Console.WriteLine("event {0}{1}", name, string.Concat(args.OfType<ICollection>().Select(c => ": " + c.Count + " items")));
        }

        /// <summary>Each control the form keeps in a field, with what it holds.</summary>
        private static void Print(Form form)
        {
            Console.WriteLine("dialog result: " + form.DialogResult);
            foreach (var field in form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                var control = field.GetValue(form) as Control;
                var value = control is CheckBox box ? box.Checked.ToString() : control is RadioButton option ? option.Checked.ToString()
                    : control is DataGridView grid ? grid.Rows.Count + " rows" + string.Concat(grid.Rows.Cast<DataGridViewRow>()
                        .Select(r => "\n    " + string.Join(" | ", r.Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue))))
                    : control?.Text;
                if (control != null && !(control is Button || control is Panel))
                {
                    Console.WriteLine("  {0}: {1}{2}", field.Name, value, control.Enabled ? "" : " (disabled)");
                }
            }
        }
    }
}
