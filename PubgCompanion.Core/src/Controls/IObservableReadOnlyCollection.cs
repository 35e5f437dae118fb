/*
 * Read-only, indexable sequence that raises collection-change notifications; covariant in T, so
 * derived-item collections serve as base-item ones.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace PubgCompanion.Core.Controls
{
    public interface IObservableReadOnlyCollection<out T> :
        IEnumerable<T>, INotifyCollectionChanged
    {
        T this[int i] { get; }

        int Count { get; }

    }
}
