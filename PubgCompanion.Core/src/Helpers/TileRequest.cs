/*
 * A BruTile request that builds tile URLs from a template containing {x}, {y} and {z}
 * placeholders. It fills them with the tile column, the row inverted within its level, and the
 * level.
 */
using System;
using System.Globalization;
using System.Text;
using BruTile;
using BruTile.Web;

namespace PubgCompanion.Core.Helpers
{
    public class TileRequest : IRequest
    {
        #region Constructors

        public TileRequest(string urlFormatter)
        {
            _urlFormatter = urlFormatter;
        }

        #endregion

        #region Public Methods

        public Uri GetUri(TileInfo info)
        {
            // Inverts the row numbering within the level: y = 2^level − row − 1. For example,
            // level "3" and row 2 give 8 − 2 − 1 = 5. Level is held as a string and must parse as
            // an integer.
            var yTile = (Math.Pow(2, Convert.ToInt32(info.Index.Level)) - info.Index.Row) - 1;
            var builder = new StringBuilder(_urlFormatter);
            // Invariant culture keeps the digits free of any culture-specific formatting.
            builder.Replace("{x}", info.Index.Col.ToString(CultureInfo.InvariantCulture));
            builder.Replace("{y}", yTile.ToString(CultureInfo.InvariantCulture));
            // Level is inserted as the string it already is.
            builder.Replace("{z}", info.Index.Level);
            return new Uri(builder.ToString());
        }

        #endregion

        #region Variables

        private readonly string _urlFormatter;

        #endregion
    }
}
