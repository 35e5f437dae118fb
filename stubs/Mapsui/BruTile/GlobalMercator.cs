// Stand-in for BruTile's predefined GlobalMercator schema: the spherical mercator zoom levels.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BruTile.Predefined
{
    /// <summary>
    /// Spherical mercator levels from minZoomLevel to maxZoomLevel; level z has
    /// 156543.03392804097 / 2^z metres per pixel (256 pixel tiles, one tile at level 0).
    /// </summary>
    public class GlobalMercator : ITileSchema
    {
        private const double Level0UnitsPerPixel = 156543.03392804097;

        public GlobalMercator(string format, int minZoomLevel, int maxZoomLevel)
        {
            Format = format;
            for (var z = minZoomLevel; z <= maxZoomLevel; z++)
            {
                var id = z.ToString(CultureInfo.InvariantCulture);
                Resolutions[id] = new Resolution(id, Level0UnitsPerPixel / Math.Pow(2, z));
            }
        }

        public string Format { get; }

        public IDictionary<string, Resolution> Resolutions { get; } = new Dictionary<string, Resolution>();
    }
}
