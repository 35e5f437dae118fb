// Stand-in for Mapsui 1.x's layers (Mapsui.Layers): named feature layers, tile layers and the
// map's layer list. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using BruTile;
using BruTile.Cache;
using Mapsui.Providers;
using Mapsui.Styles;

namespace Mapsui.Layers
{
    public interface ILayer
    {
        string Name { get; set; }
    }

    /// <summary>A layer of features from a data source, drawn with one style.</summary>
    public class Layer : ILayer
    {
        public Layer(string layerName)
        {
            Name = layerName;
        }

        public string Name { get; set; }

        public MemoryProvider DataSource { get; set; }

        public IStyle Style { get; set; }

        /// <summary>Smallest resolution at which the layer is shown.</summary>
        public double MinVisible { get; set; }

        /// <summary>Largest resolution at which the layer is shown.</summary>
        public double MaxVisible { get; set; } = double.MaxValue;
    }

    /// <summary>A layer of tiles from a tile source; its name is the source's name.</summary>
    public class TileLayer : ILayer
    {
        public TileLayer(ITileSource tileSource)
        {
            TileSource = tileSource;
            Name = tileSource.Name;
        }

        public string Name { get; set; }

        public ITileSource TileSource { get; }

        /// <summary>Credit text shown for the tiles; null for none.</summary>
        public string Attribution { get; set; }

        public MemoryCache MemoryCache { get; } = new MemoryCache();
    }

    /// <summary>The map's layers in drawing order (first is at the bottom).</summary>
    public class LayerCollection : IEnumerable<ILayer>
    {
        private readonly List<ILayer> _layers = new List<ILayer>();

        public int Count => _layers.Count;

        public ILayer this[int index] => _layers[index];

        public void Add(ILayer layer)
        {
            _layers.Add(layer);
        }

        public void Insert(int index, ILayer layer)
        {
            _layers.Insert(index, layer);
        }

        public bool Remove(ILayer layer)
        {
            return _layers.Remove(layer);
        }

        public IEnumerator<ILayer> GetEnumerator() => _layers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
