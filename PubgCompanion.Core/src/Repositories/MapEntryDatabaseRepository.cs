/*
 * Serves map entries from the Data database, with GetAll scoped to the map chosen through Setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Data;

namespace PubgCompanion.Core.Repositories
{
	public class MapEntryDatabaseRepository : BaseDatabaseRepository<MapEntry>, IMapEntryDatabaseRepository
	{
		private string _map;

		public MapEntryDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
		{

		}

		public void Setup(string map)
		{
			_map = map;
		}

		public override IEnumerable<MapEntry> GetAll()
		{
			// GetAll throws until Setup has given a non-empty map name.
			if (string.IsNullOrEmpty(_map))
				throw new Exception("You need to set a map via Setup()-Method first!");

			// Loads every row, then keeps those whose Map equals _map exactly, so Setup("A") skips
			// rows stored as "a".
			return base.GetAll().Where(e => e.Map == _map);
		}

		/// <summary>
		/// Unfiltered, as are GetAllMapsAsync and the inherited GetAllAsync.
		/// </summary>
		public IEnumerable<MapEntry> GetAllMaps()
		{
			return base.GetAll();
		}

		public async Task<IEnumerable<MapEntry>> GetAllMapsAsync()
		{
			return await base.GetAllAsync();
		}
	}
}
