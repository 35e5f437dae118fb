// Stand-in for BruTile's tile memory cache (BruTile.Cache): only its size bounds, since no tiles
// are drawn and so none are cached.
namespace BruTile.Cache
{
    public class MemoryCache
    {
        /// <summary>Number of tiles kept when the cache is trimmed.</summary>
        public int MinTiles { get; set; } = 100;

        /// <summary>Number of tiles at which the cache is trimmed.</summary>
        public int MaxTiles { get; set; } = 200;
    }
}
