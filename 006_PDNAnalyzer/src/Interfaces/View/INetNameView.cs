/*
 * View for one net name: status, name, explanatory text, a delete event with an enable flag, and
 * its controller.
 */
using System;
using PDNAnalyzer.Common;
using PDNAnalyzer.Interfaces.Controllers;

namespace PDNAnalyzer.Interfaces.View
{
    public interface INetNameView
    {
        ControlStatus CurrentStatus { get; set; }

        string NetName { get; set; }

        string ExplainText { get; set; }

        bool EnableDelete { get; set; }

        event EventHandler OnDelete;

        INetNameController Controller { get; set; }
    }
}
