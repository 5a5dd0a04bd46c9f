/*
 * View for one component entry: status, name, value, start and end pins, and its input and output
 * nets.
 */
using System;
using PDNAnalyzer.Common;

namespace PDNAnalyzer.Interfaces.View
{
    public interface IComponentView
    {
        ControlStatus CurrentStatus { get; set; }
        String Name { get; set; }
        String Value { get; set; }
        String StartPin { get; set; }
        String EndPin { get; set; }
        String InNet { get; set; }
        String OutNet { get; set; }
    }
}
