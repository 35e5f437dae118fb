/*
 * Binds the generic SQLite repository to Ammunition rows in the Data database, whose table is
 * ensured on construction.
 */
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public class AmmunitionDatabaseRepository : BaseDatabaseRepository<Ammunition>, IAmmunitionDatabaseRepository
	{
		public AmmunitionDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
		{

		}
	}
}
