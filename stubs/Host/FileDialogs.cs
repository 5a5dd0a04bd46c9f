// Stand-in for the user in a file dialog: when an open or save dialog shows, the next given answer
// is typed into its file name box and "Open"/"Save" is pressed (several files as quoted names);
// an empty answer presses "Cancel". Written for Mono's dialogs, whose parts it reaches by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Host
{
    public static class FileDialogs
    {
        private static readonly Queue<string[]> answers = new Queue<string[]>();
        private static bool hooked;

        /// <summary>The files the user picks in the next file dialog; none cancels it.</summary>
        public static void Answer(params string[] files)
        {
            answers.Enqueue(files);
            if (!hooked)
            {
                hooked = true;
                Application.Idle += OnIdle;
            }
        }

        /// <summary>Answers still waiting for a dialog.</summary>
        public static int Pending { get { return answers.Count; } }

        private static object Field(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    return field.GetValue(target);
                }
            }

            return null;
        }

        private static void OnIdle(object sender, EventArgs e)
        {
            if (answers.Count == 0)
            {
                return;
            }

            var dialog = Application.OpenForms.Cast<Form>().Where(f => f.Visible).Select(f => Field(f, "owner")).OfType<FileDialog>().FirstOrDefault();
            if (dialog == null)
            {
                return;
            }

            var files = answers.Dequeue();
            Console.WriteLine("file dialog: " + (files.Length == 0 ? "cancelled" : string.Join(", ", files)));
            if (files.Length == 0)
            {
                ((Button)Field(dialog, "cancelButton")).PerformClick();
                return;
            }

            ((ComboBox)Field(dialog, "fileNameComboBox")).Text = files.Length == 1 ? files[0] : string.Join(" ", files.Select(f => "\"" + f + "\""));
            ((Button)Field(dialog, "openSaveButton")).PerformClick();
        }
    }
}
