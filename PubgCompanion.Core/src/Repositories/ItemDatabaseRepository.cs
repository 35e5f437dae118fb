/*
 * Stores Item records in the Data database through the generic repository, adding no behaviour of
 * its own.
 */
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public class ItemDatabaseRepository : BaseDatabaseRepository<Item>, IItemDatabaseRepository
	{
		public ItemDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
		{
		}
	}
}
