// Stand-in for BruTile's core types (namespace BruTile): tile sources, their schema of zoom levels
// and the address of one tile.
using System.Collections.Generic;

namespace BruTile
{
    /// <summary>Where tiles come from, and the zoom levels they exist at.</summary>
    public interface ITileSource
    {
        string Name { get; }

        ITileSchema Schema { get; }

        /// <summary>The tile's image bytes, or null when there is no such tile.</summary>
        byte[] GetTile(TileInfo tileInfo);
    }

    /// <summary>The zoom levels of a tile set, keyed by level id ("0", "1", ...).</summary>
    public interface ITileSchema
    {
        /// <summary>Image format of the tiles, e.g. "png".</summary>
        string Format { get; }

        IDictionary<string, Resolution> Resolutions { get; }
    }

    /// <summary>One zoom level: its id and its size of a pixel in map units.</summary>
    public class Resolution
    {
        public Resolution(string id, double unitsPerPixel)
        {
            Id = id;
            UnitsPerPixel = unitsPerPixel;
        }

        public string Id { get; }

        public double UnitsPerPixel { get; }
    }

    /// <summary>
    /// A tile's place: column, row counted from the bottom (as in MBTiles), and zoom level id.
    /// </summary>
    public class TileIndex
    {
        public TileIndex(int col, int row, string level)
        {
            Col = col;
            Row = row;
            Level = level;
        }

        public int Col { get; }

        public int Row { get; }

        public string Level { get; }
    }

    public class TileInfo
    {
        public TileIndex Index { get; set; }
    }
}
