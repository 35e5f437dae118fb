/*
 * Handles Vehicle rows in the Data database purely through the inherited sync and async repository
 * operations.
 */
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public class VehicleDatabaseRepository : BaseDatabaseRepository<Vehicle>, IVehicleDatabaseRepository
	{
		public VehicleDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
		{
		}
	}
}
