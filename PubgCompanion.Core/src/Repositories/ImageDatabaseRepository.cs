/*
 * Repository for ImageEntry rows in the Data database, using only the inherited CRUD methods and
 * table creation.
 */
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public class ImageDatabaseRepository : BaseDatabaseRepository<ImageEntry>, IImageDatabaseRepository
	{
		public ImageDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
		{
		}
	}
}
