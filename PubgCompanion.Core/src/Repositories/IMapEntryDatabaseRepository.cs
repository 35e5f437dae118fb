/*
 * Map-entry repository that adds a setup step taking a string and listing of all maps,
 * synchronously or asynchronously.
 */
using PubgCompanion.Core.Model.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PubgCompanion.Core.Repositories
{
    public interface IMapEntryDatabaseRepository : IDatabaseRepository<MapEntry>
    {
        void Setup(string map);

        IEnumerable<MapEntry> GetAllMaps();

        Task<IEnumerable<MapEntry>> GetAllMapsAsync();
    }
}
