// Stand-in for Mapsui 1.x's providers (Mapsui.Providers): features with fields and styles, and the
// in-memory data source of a layer.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mapsui.Geometries;
using Mapsui.Styles;

namespace Mapsui.Providers
{
    /// <summary>A geometry with named fields and its own styles.</summary>
    public class Feature
    {
        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        public Geometry Geometry { get; set; }

        public ICollection<IStyle> Styles { get; } = new List<IStyle>();

        /// <summary>The field's value; null for a field never set.</summary>
        public object this[string key]
        {
            get { return _fields.TryGetValue(key, out var value) ? value : null; }
            set { _fields[key] = value; }
        }
    }

    /// <summary>A list of features.</summary>
    public class Features : IEnumerable<Feature>
    {
        private readonly List<Feature> _features = new List<Feature>();

        public void Add(Feature feature)
        {
            _features.Add(feature);
        }

        public IEnumerator<Feature> GetEnumerator() => _features.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A layer's data source holding its features in memory.</summary>
    public class MemoryProvider
    {
        /// <summary>One feature (without fields) for each geometry.</summary>
        public MemoryProvider(IEnumerable<Geometry> geometries)
        {
            Features = geometries.Select(g => new Feature { Geometry = g }).ToList();
        }

        public MemoryProvider(IEnumerable<Feature> features)
        {
            Features = features.ToList();
        }

        public IReadOnlyList<Feature> Features { get; }
    }
}
