/*
 * Generic contract for reading, counting and writing one entity type; only lookup by ID, listing,
 * insert, update and delete have async forms.
 */
using PubgCompanion.Core.Model.Data;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace PubgCompanion.Core.Repositories
{
    public interface IDatabaseRepository<T>
    {
        T GetByID(int id);
        IEnumerable<T> GetAll();
        int GetEntryCount();

        /// <summary>
        /// Takes an expression tree rather than a delegate, so an implementation can inspect or
        /// translate the predicate.
        /// </summary>
        T GetFirstMatchingDataEntry(Expression<System.Func<T, bool>> predExpr);

        int Insert(T item);
        int Update(T item);
        int Delete(T item);

        int DeleteAll();

        Task<T> GetByIDAsync(int id);
        Task<IEnumerable<T>> GetAllAsync();

        Task<int> InsertAsync(T item);
        Task<int> UpdateAsync(T item);
        Task<int> DeleteAsync(T item);
    }
}
