// Stand-in for BruTile's MBTiles tile source: reads an MBTiles file (SQLite with `metadata` and
// `tiles` tables) through sqlite-net. Its schema gives the map its zoom levels.
using System.Globalization;
using System.IO;
using System.Linq;
using BruTile.Predefined;
using SQLite;

namespace BruTile
{
    public class MbTilesTileSource : ITileSource
    {
        private readonly SQLiteConnectionString _connectionString;

        /// <summary>
        /// Opens the file read-only (a missing file is an error, not a new empty database) and
        /// reads its name, format and zoom levels: the levels of the tiles present, else
        /// metadata minzoom to maxzoom.
        /// </summary>
        public MbTilesTileSource(SQLiteConnectionString connectionString)
        {
            _connectionString = new SQLiteConnectionString(connectionString.DatabasePath, SQLiteOpenFlags.ReadOnly, connectionString.StoreDateTimeAsTicks);

            using (var connection = new SQLiteConnection(_connectionString))
            {
                Name = ReadMetadata(connection, "name") ?? Path.GetFileNameWithoutExtension(connectionString.DatabasePath);
                var format = ReadMetadata(connection, "format") ?? "png";

                var levels = connection.QueryScalars<int>("SELECT DISTINCT zoom_level FROM tiles");
                int minZoom, maxZoom;
                if (levels.Count > 0)
                {
                    minZoom = levels.Min();
                    maxZoom = levels.Max();
                }
                else
                {
                    minZoom = int.Parse(ReadMetadata(connection, "minzoom") ?? "0", CultureInfo.InvariantCulture);
                    maxZoom = int.Parse(ReadMetadata(connection, "maxzoom") ?? "0", CultureInfo.InvariantCulture);
                }

                Schema = new GlobalMercator(format, minZoom, maxZoom);
            }
        }

        public string Name { get; }

        public ITileSchema Schema { get; }

        /// <summary>Number of tiles in the file.</summary>
        public int TileCount
        {
            get
            {
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    return connection.ExecuteScalar<int>("SELECT COUNT(*) FROM tiles");
                }
            }
        }

        /// <summary>The tile's image bytes (row counted from the bottom), or null when absent.</summary>
        public byte[] GetTile(TileInfo tileInfo)
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                return connection.ExecuteScalar<byte[]>(
                    "SELECT tile_data FROM tiles WHERE zoom_level = ? AND tile_column = ? AND tile_row = ?",
                    int.Parse(tileInfo.Index.Level, CultureInfo.InvariantCulture), tileInfo.Index.Col, tileInfo.Index.Row);
            }
        }

        private static string ReadMetadata(SQLiteConnection connection, string name)
        {
            return connection.ExecuteScalar<string>("SELECT value FROM metadata WHERE name = ?", name);
        }
    }
}
