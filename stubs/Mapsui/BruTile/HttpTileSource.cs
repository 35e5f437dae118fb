// Stand-in for BruTile's web tile source (BruTile.Web): tiles fetched over HTTP from the URL that
// an IRequest builds for each tile.
using System;
using System.Net.Http;

namespace BruTile.Web
{
    /// <summary>Builds the URL of one tile.</summary>
    public interface IRequest
    {
        Uri GetUri(TileInfo info);
    }

    public class HttpTileSource : ITileSource
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly IRequest _request;

        public HttpTileSource(ITileSchema tileSchema, IRequest request, string name = null)
        {
            Schema = tileSchema;
            _request = request;
            Name = name;
        }

        public string Name { get; }

        public ITileSchema Schema { get; }

        /// <summary>Downloads the tile; null when the server has none.</summary>
        public byte[] GetTile(TileInfo tileInfo)
        {
            using (var response = Client.GetAsync(_request.GetUri(tileInfo)).GetAwaiter().GetResult())
            {
                if (!response.IsSuccessStatusCode)
                    return null;

                return response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            }
        }
    }
}
