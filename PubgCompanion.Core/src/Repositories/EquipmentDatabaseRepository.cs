/*
 * Equipment gets the shared CRUD behaviour from the base repository, with its table kept in the
 * Data database.
 */
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public class EquipmentDatabaseRepository : BaseDatabaseRepository<Equipment>, IEquipmentDatabaseRepository
	{
		public EquipmentDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
		{
		}
	}
}
