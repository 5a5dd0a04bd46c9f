// A stand-in for the Ansys EDB API (Ansys.Ansoft.Edb.Utility): values kept as the expressions they
// were given ("12mil", 0.5), and the layer map of a padstack instance.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Ansys.Ansoft.Edb.Utility
{
    public class Value
    {
        private readonly string text;

        public Value(string text) { this.text = text; }

        public Value(double number) { text = number.ToString("R", CultureInfo.InvariantCulture); }

        public static implicit operator Value(string text) { return new Value(text); }

        public static implicit operator Value(double number) { return new Value(number); }

        public override bool Equals(object obj) { return obj is Value v && v.text == text; }

        public override int GetHashCode() { return text.GetHashCode(); }

        public override string ToString() { return text; }
    }

    public enum UniqueDirection { ForwardUnique }

    /// <summary>Maps layout layer ids to padstack definition layer ids.</summary>
    public class LayerMap
    {
        private readonly UniqueDirection direction;
        private readonly List<KeyValuePair<int, int>> mapping = new List<KeyValuePair<int, int>>();

        public LayerMap(UniqueDirection direction) { this.direction = direction; }

        /// <summary>ForwardUnique: a layout layer maps to one padstack layer, a later call replaces it.</summary>
        public void SetMapping(int layoutLayerId, int defLayerId)
        {
            mapping.RemoveAll(m => m.Key == layoutLayerId);
            mapping.Add(new KeyValuePair<int, int>(layoutLayerId, defLayerId));
        }

        public override string ToString()
        {
            return string.Join(",", mapping.Select(m => m.Key + "->" + m.Value));
        }
    }
}
