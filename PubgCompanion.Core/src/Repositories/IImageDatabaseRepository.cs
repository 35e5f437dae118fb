/*
 * Gives IDatabaseRepository for ImageEntry its own type, adding no members.
 */
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public interface IImageDatabaseRepository : IDatabaseRepository<ImageEntry>
	{
	}
}
