/*
 * Gives IDatabaseRepository for Vehicle its own type, adding no members.
 */
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public interface IVehicleDatabaseRepository : IDatabaseRepository<Vehicle>
	{
	}
}
