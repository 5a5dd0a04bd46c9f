// Stand-in for the host's display of result meshes on a PCB board (the PDN Analyzer draws its
// voltage and current-density meshes and their colour legend with it) and for the board view's
// 2D/3D mode and zoom area. Nothing is rendered: the board keeps every mesh drawn, in order, and
// prints one line for it; the view keeps its mode and area.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PCB
{
    public partial interface IPCB_Board
    {
        /// <summary>Draws a mesh (or a legend) given as JSON: Vertices, Patches, Colors and Texts, in coords.</summary>
        void Mesh_Add(string meshJson);
        void Mesh_Clear();
        bool GetState_View3D();
        void SetState_View3D(bool is3D);
        Rectangle GetState_ViewArea();
        /// <summary>Zooms the view to the area, in coords.</summary>
        void SetState_ViewArea(Rectangle area);
    }

    public partial class PcbBoard
    {
        private Rectangle viewArea;
        private bool view3D;

        /// <summary>The meshes on the board, as drawn.</summary>
        public List<string> Meshes { get; } = new List<string>();

        public void Mesh_Add(string meshJson)
        {
            Meshes.Add(meshJson);
            var mesh = JObject.Parse(meshJson);
            var texts = mesh["Texts"] as JArray;
            Console.WriteLine("[mesh] {0}{1}: {2} vertices, {3} triangles{4}", mesh.Value<string>("Name"),
                mesh["Layer"] == null ? "" : " on " + mesh.Value<string>("Layer"), mesh["Vertices"]?.Count() ?? 0, mesh["Patches"]?.Count() ?? 0,
                texts == null ? "" : ", labels " + string.Join(" ", texts.Select(t => t.Value<string>("Text"))));
        }

        public void Mesh_Clear()
        {
            Meshes.Clear();
            Console.WriteLine("[mesh] cleared");
        }

        public bool GetState_View3D() { return view3D; }

        public void SetState_View3D(bool is3D)
        {
            view3D = is3D;
            Console.WriteLine("[view] " + (is3D ? "3D" : "2D"));
        }

        public Rectangle GetState_ViewArea() { return viewArea; }

        public void SetState_ViewArea(Rectangle area)
        {
            viewArea = area;
            Console.WriteLine("[view] zoomed to ({0}, {1}) - ({2}, {3}) mil", PcbBoard.ToMil(area.Left), PcbBoard.ToMil(area.Top), PcbBoard.ToMil(area.Right), PcbBoard.ToMil(area.Bottom));
        }
    }
}
