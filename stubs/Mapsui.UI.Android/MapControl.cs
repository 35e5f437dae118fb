// Stand-in for Mapsui's Android MapControl: holds the Map and, drawing nothing, sums it up in one line for the screen; only the members the app and the host call.
using System;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Util;
using BruTile;
using Mapsui.Layers;

namespace Mapsui.UI.Android
{
	public class MapControl : global::Android.Views.View
	{
		public MapControl(Context context, IAttributeSet attrs)
			: base(context)
		{
		}

		public Map Map { get; set; }

		/// <summary>
		/// Each layer's name with its feature count (tile count for a tile layer), then the zoom: the
		/// level in Map.Resolutions nearest to the viewport's resolution, and that resolution. E.g.
		/// "map: erangel (21 tiles), Vehicles (12 features); zoom level 2 of 0-5, resolution 39135.76".
		/// </summary>
		public override string ToString()
		{
			if (Map == null)
				return "map: none";
			var layers = Map.Layers.Count == 0 ? "no layers" : string.Join(", ", Map.Layers.Select(layer => $"{layer.Name} ({Count(layer)})"));
			var resolution = Map.Viewport.Resolution.ToString("0.##", CultureInfo.InvariantCulture);
			var levels = Map.Resolutions;
			if (levels == null || levels.Count == 0)
				return $"map: {layers}; resolution {resolution}";
			var level = Enumerable.Range(0, levels.Count).OrderBy(i => Math.Abs(levels[i] - Map.Viewport.Resolution)).First();
			return $"map: {layers}; zoom level {level} of 0-{levels.Count - 1}, resolution {resolution}";
		}

		private static string Count(ILayer layer)
		{
			switch (layer)
			{
				case TileLayer tiles when tiles.TileSource is MbTilesTileSource file:
					return file.TileCount + " tiles";
				case TileLayer _:
					return "web tiles";
				case Layer features:
					return (features.DataSource?.Features.Count ?? 0) + " features";
				default:
					return "layer";
			}
		}
	}
}
