/*
 * Wires Weapon to the generic SQLite repository over the Data database, keeping every base method
 * unchanged.
 */
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public class WeaponDatabaseRepository : BaseDatabaseRepository<Weapon>, IWeaponDatabaseRepository
	{
		public WeaponDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
		{
		}
	}
}
