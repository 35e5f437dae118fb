/*
 * Persists PlayzoneTiming records in the Data database via the base repository, which creates
 * their table when constructed.
 */
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public class PlayzoneTimingsDatabaseRepository : BaseDatabaseRepository<PlayzoneTiming>, IPlayzoneTimingsDatabaseRepository
	{
		public PlayzoneTimingsDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
		{
		}
	}
}
