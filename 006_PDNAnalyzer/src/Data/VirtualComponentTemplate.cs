/*
 * Describes a virtual component by its name, the power and ground components, and their pin lists.
 * It comes with an equality comparer for use in sets, dictionaries or Distinct.
 */
using System;
using System.Collections.Generic; // C# 4.0 uses .NET V4
using System.Linq;

namespace PDNAnalyzer.Data
{
    class VirtualComponentTemplate
    {
        public string VirtualName { get; set; }
        public string PowerComponent { get; set; }
        public IList<string> PowerPins { get; set; }
        public string GroundComponent { get; set; }
        public IList<string> GroundPins { get; set; }
    }

    class VirtualComponentTemplateComparer : IEqualityComparer<VirtualComponentTemplate>
    {
        /// <summary>
        /// Pin lists must match element by element in order, so ["1","2"] and ["2","1"] are
        /// different. Both pin lists must be non-null, because SequenceEqual throws on a null
        /// sequence.
        /// </summary>
        bool IEqualityComparer<VirtualComponentTemplate>.Equals(VirtualComponentTemplate x, VirtualComponentTemplate y)
        {
            return x.VirtualName == y.VirtualName
                && x.PowerComponent == y.PowerComponent
                && x.GroundComponent == y.GroundComponent
                && x.PowerPins.SequenceEqual(y.PowerPins)
                && x.GroundPins.SequenceEqual(y.GroundPins);
        }

        /// <summary>
        /// Pin lists are left out of the hash; objects that are equal have equal names, so they
        /// still share a hash, and null names count as 0.
        /// </summary>
        int IEqualityComparer<VirtualComponentTemplate>.GetHashCode(VirtualComponentTemplate obj)
        {
            int hash = 17;
            hash = hash * 31 + (obj.VirtualName == null ? 0 : obj.VirtualName.GetHashCode());
            hash = hash * 31 + (obj.PowerComponent == null ? 0 : obj.PowerComponent.GetHashCode());
            hash = hash * 31 + (obj.GroundComponent == null ? 0 : obj.GroundComponent.GetHashCode());
            return hash;
        }
    }
}
