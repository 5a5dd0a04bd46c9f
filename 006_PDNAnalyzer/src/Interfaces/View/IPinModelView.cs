/*
 * Base view for a pin model: status, power and ground pin descriptions, a delete event, a result
 * view it can show or hide, and a free Tag.
 */
using PDNAnalyzer.Common;
using System;

namespace PDNAnalyzer.Interfaces.View
{
    public interface IPinModelView
    {
        ControlStatus CurrentStatus { get; set; }

        string PowerPinDesc { get; set; }

        string GroundPinDesc { get; set; }

        event EventHandler OnDelete;

        void MakeResultViewVisible( bool visible );

        IResultView ResultView { get; set; }

        Object Tag { get; set; }
    }
}
