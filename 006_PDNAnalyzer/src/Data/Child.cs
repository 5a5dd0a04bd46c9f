/*
 * Holds one result item as deserialized from the analysis JSON by Newtonsoft property name, with a
 * layer and net, mesh geometry, and per-entry voltage or current-density values that
 * JsonMeshConverter turns into a coloured mesh.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PDNAnalyzer.Data
{
    class Child
    {
        [JsonProperty("Frequency")]
        public string Frequency { get; set; }

        [JsonProperty("Layer")]
        public string Layer { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Net")]
        public string Net { get; set; }

        /// <summary>
        /// Each inner list holds vertex indices that are one-based; ToMeshPatches subtracts 1 from
        /// each, so [1,2,3] becomes [0,1,2].
        /// </summary>
        [JsonProperty("Patches")]
        public IList<IList<int>> Patches { get; set; }

        [JsonProperty("Title")]
        public string Title { get; set; }

        [JsonProperty("Units")]
        public string Units { get; set; }

        /// <summary>
        /// ToMeshColors makes one colour per entry of Voltage or CurrentDensity, depending on the
        /// mesh kind.
        /// </summary>
        [JsonProperty("Voltage")]
        public IList<double> Voltage { get; set; }

        [JsonProperty("CurrentDensity")]
        public IList<double> CurrentDensity { get; set; }

        [JsonProperty("Direction")]
        public IList<IList<double>> Direction { get; set; }

        [JsonProperty("Vertices")]
        public IList<IList<double>> Vertices { get; set; }
    }
}
