// Stand-in for Mapsui 1.x's Map and Viewport: the map model (layers, resolutions, view). It draws nothing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Styles;
using Mapsui.UI;

namespace Mapsui
{
    public class Map
    {
        public LayerCollection Layers { get; } = new LayerCollection();

        /// <summary>Layers whose features answer info queries (taps).</summary>
        public IList<ILayer> InfoLayers { get; } = new List<ILayer>();

        public Viewport Viewport { get; } = new Viewport();

        public Color BackColor { get; set; } = Color.White;

        /// <summary>Raised with the feature under a tap on the map.</summary>
        public event EventHandler<InfoEventArgs> Info;

        /// <summary>
        /// The zoom levels of the first tile layer's schema, coarsest (level 0) first, in map units
        /// per pixel; null while the map has no tile layer.
        /// </summary>
        public IReadOnlyList<double> Resolutions
        {
            get
            {
                var tileLayer = Layers.OfType<TileLayer>().FirstOrDefault();
                if (tileLayer == null)
                    return null;

                return tileLayer.TileSource.Schema.Resolutions.Values
                    .Select(r => r.UnitsPerPixel)
                    .OrderByDescending(r => r)
                    .ToList();
            }
        }

        /// <summary>Zooms to the resolution (map units per pixel), keeping the centre.</summary>
        public void NavigateTo(double resolution)
        {
            Viewport.Resolution = resolution;
        }

        /// <summary>Centres the view on the point, keeping the resolution.</summary>
        public void NavigateTo(Point center)
        {
            Viewport.Center = center;
        }

        /// <summary>
        /// Tells the map that the view or its layers changed. Nothing is drawn here, so there is
        /// nothing to refresh.
        /// </summary>
        public void ViewChanged(bool majorChange)
        {
        }
    }

    public class Viewport
    {
        private double _resolution;
        private Point _center = new Point(0, 0);

        /// <summary>Raised with the name of the property that changed ("Resolution" or "Center").</summary>
        public event PropertyChangedEventHandler ViewportChanged;

        public double Resolution
        {
            get { return _resolution; }
            set
            {
                if (_resolution == value)
                    return;

                _resolution = value;
                ViewportChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Resolution)));
            }
        }

        public Point Center
        {
            get { return _center; }
            set
            {
                if (value == null || (_center.X == value.X && _center.Y == value.Y))
                    return;

                _center = new Point(value.X, value.Y);
                ViewportChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Center)));
            }
        }
    }
}
