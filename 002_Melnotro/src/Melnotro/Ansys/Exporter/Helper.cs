/*
 * Reports export results either by message box or, for error calls with raiseException true, by
 * throwing.
 */
using System;
using System.Windows.Forms;

namespace Melnotro.Ansys.Exporter
{
    internal static class Helper
    {
        /// <summary>
        /// Callers pass noGUIMode here, so no-GUI runs throw instead of blocking on a dialog.
        /// </summary>
        internal static void Error(string message, bool raiseException = true)
        {
            if (raiseException)
            {
                throw new Exception(message);
            }
            else
            {
                MessageBox.Show(message, "Ansys EDB export", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        internal static void Message(string message)
        {
            MessageBox.Show(message, "Ansys EDB export", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
