using SQLite;

namespace PubgCompanion.Core.DependencyServices
{
    /// <summary>
    /// Every member takes a Database plus an optional identifier, so that one Database kind can map
    /// to several files.
    /// </summary>
    public interface ISQLiteService
    {
        /// <summary>
        /// Get single connection
        /// </summary>
        /// <param name="database"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        SQLiteConnection GetConnection(Database database, string identifier = null);

        /// <summary>
        /// Get async connection
        /// </summary>
        /// <param name="database"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        SQLiteAsyncConnection GetAsyncConnection(Database database, string identifier = null);

        /// <summary>
        /// Check if databse exists
        /// </summary>
        /// <param name="database"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        bool DatabaseExists(Database database, string identifier = null);

        /// <summary>
        /// Delete database
        /// </summary>
        /// <param name="database"></param>
        /// <param name="identifier"></param>
        void DeleteDatabase(Database database, string identifier = null);

        /// <summary>
        /// Get the database path
        /// </summary>
        /// <param name="database"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        string GetDatabasePath(Database database, string identifier = null);
    }
}
