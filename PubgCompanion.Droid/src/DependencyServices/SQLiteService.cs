/*
 * Decides where each app database file lives on Android and opens synchronous or asynchronous
 * sqlite-net connections to it. The class is registered as the Xamarin.Forms dependency for the
 * shared interface, and every method goes through GetDatabasePath.
 */
using PubgCompanion.Core.DependencyServices;
using SQLite;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(PubgCompanion.Droid.DependencyServices.SQLiteService))]
namespace PubgCompanion.Droid.DependencyServices
{
	public class SQLiteService : ISQLiteService
	{
		public SQLiteConnection GetConnection(Database database, string identifier = null)
		{
			// The true argument makes sqlite-net store DateTime values as ticks.
			return new SQLiteConnection(GetDatabasePath(database, identifier), true);
		}

		public SQLiteAsyncConnection GetAsyncConnection(Database database, string identifier = null)
		{
			return new SQLiteAsyncConnection(GetDatabasePath(database, identifier), true);
		}

		public bool DatabaseExists(Database database, string identifier = null)
		{
			return File.Exists(GetDatabasePath(database, identifier));
		}

		public void DeleteDatabase(Database database, string identifier = null)
		{
			if (DatabaseExists(database, identifier))
				File.Delete(GetDatabasePath(database, identifier));
		}

		public string GetDatabasePath(Database database, string identifier = null)
		{
			// The path stays empty for any enum value without a case below.
			var dbPath = string.Empty;

			switch (database)
			{
				case Database.App:
					dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "app.db3");
					break;

				case Database.Data:
					dbPath = FileAccessHelper.GetLocalFilePath("data.db3");
					break;

				// Identifier "x" gives x.mbtiles in the personal folder, and a null identifier
				// gives ".mbtiles".
				case Database.Map:
					dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), identifier + ".mbtiles");
					break;
			}

			return dbPath;
		}
	}
}
