/*
 * Gives Attachment records the inherited sync and async CRUD operations, stored in the Data
 * database's Attachment table.
 */
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public class AttachmentDatabaseRepository : BaseDatabaseRepository<Attachment>, IAttachmentDatabaseRepository
	{
		public AttachmentDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
		{

		}
	}
}
