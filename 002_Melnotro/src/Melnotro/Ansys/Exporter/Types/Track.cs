/*
 * Holds one track segment's layer, net, width and endpoints. PathUtils uses the endpoints as
 * exact-match dictionary keys.
 */
using System.Windows;

namespace Melnotro.Ansys.Exporter.Types
{
    internal class Track
    {
        public string LayerName { get; set; }
        public string NetName { get; set; }
        public int LineWidth { get; set; }
        public Point P1 { get; set; }
        public Point P2 { get; set; }
    }
}
