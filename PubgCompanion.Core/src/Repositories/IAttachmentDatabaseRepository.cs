/*
 * Gives IDatabaseRepository for Attachment its own type, adding no members.
 */
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public interface IAttachmentDatabaseRepository : IDatabaseRepository<Attachment>
	{
	}
}
