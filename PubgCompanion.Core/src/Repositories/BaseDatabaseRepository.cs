/*
 * Provides create, read, update and delete access to one SQLite table per model type through
 * sqlite-net, each with a sync and an async form. Connections come from the injected SQLite
 * service for the database chosen by the subclass. Sync methods open and dispose a connection per
 * call, while async methods use the service's async connection.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Data;
using SQLite;

namespace PubgCompanion.Core.Repositories
{
	public abstract class BaseDatabaseRepository<T> : IDatabaseRepository<T> where T : BaseModel, new()
	{
		#region Fields

		private readonly ISQLiteService _sqliteService;
		private readonly Database _database;

		#endregion

		#region Constructor

		protected BaseDatabaseRepository(ISQLiteService sqliteService, Database database)
		{
			_sqliteService = sqliteService;
			_database = database;

			// Runs once per instance so T's table exists before any query or insert touches it.
			using (var c = GetConnection())
				c.CreateTable<T>();
		}

		#endregion

		#region Methods (both sync and async)

		/// <summary>
		/// sqlite-net's Get throws when no row has this primary key, rather than returning null.
		/// </summary>
		public virtual T GetByID(int id)
		{
			using (var c = GetConnection())
				return c.Get<T>(id);
		}

		public virtual Task<T> GetByIDAsync(int id)
		{
			return GetAsyncConnection().GetAsync<T>(id);
		}

		public virtual IEnumerable<T> GetAll()
		{
			// T must carry a [Table] attribute, because its Name forms the query; without one the
			// lookup yields null and this line throws.
			var tableName = typeof(T).GetTypeInfo().GetCustomAttribute<TableAttribute>().Name;
			var query = $"SELECT * FROM {tableName}";

			using (var c = GetConnection())
				return c.Query<T>(query);
		}

		public virtual async Task<IEnumerable<T>> GetAllAsync()
		{
			var tableName = typeof(T).GetTypeInfo().GetCustomAttribute<TableAttribute>().Name;
			var query = $"SELECT * FROM {tableName}";

			return await GetAsyncConnection().QueryAsync<T>(query);
		}

		public virtual int GetEntryCount()
		{
			using (var c = GetConnection())
				return c.Table<T>().Count();
		}

		/// <summary>
		/// Returns null when no row matches, because T is a class.
		/// </summary>
		public virtual T GetFirstMatchingDataEntry(System.Linq.Expressions.Expression<Func<T, bool>> predExpr)
		{
			using (var c = GetConnection())
				return c.Table<T>()?.FirstOrDefault(predExpr);
		}

		public virtual int Insert(T item)
		{
			using (var c = GetConnection())
				return c.Insert(item);
		}

		public virtual async Task<int> InsertAsync(T item)
		{
			return await GetAsyncConnection().InsertAsync(item);
		}

		public virtual int Update(T item)
		{
			using (var c = GetConnection())
				return c.Update(item);
		}

		public virtual async Task<int> UpdateAsync(T item)
		{
			return await GetAsyncConnection().UpdateAsync(item);
		}

		public virtual int Delete(T item)
		{
			// Deletes by primary key, so only item.ID matters; the result is the number of rows
			// removed, 0 when no row had that ID.
			using (var c = GetConnection())
				return c.Delete<T>(item.ID);
		}

		public virtual async Task<int> DeleteAsync(T item)
		{
			return await GetAsyncConnection().DeleteAsync(item);
		}

		public virtual int DeleteAll()
		{
			using (var c = GetConnection())
				return c.DeleteAll<T>();
		}

		#endregion

		#region Methods

		protected virtual SQLiteConnection GetConnection()
		{
			return _sqliteService.GetConnection(_database);
		}

		protected virtual SQLiteAsyncConnection GetAsyncConnection()
		{
			return _sqliteService.GetAsyncConnection(_database);
		}

		#endregion
	}
}
