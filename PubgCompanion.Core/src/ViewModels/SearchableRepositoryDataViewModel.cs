/*
 * Loads all records of a repository once and shows the filtered, ordered matches as Data. Each
 * search keeps the records that match Filter, sorts them by OrderData and replaces Data. Clearing
 * Filter searches at once, while any other value waits for SearchCommand.
 */
using Microsoft.AppCenter.Analytics;
using MvvmCross.Core.ViewModels;
using PubgCompanion.Core.Model.Data;
using PubgCompanion.Core.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace PubgCompanion.Core.ViewModels
{
    public abstract class SearchableRepositoryDataViewModel<TData> : MvxViewModel where TData : ISearchable
    {
        #region Properties

        private string _filter;
        public string Filter
        {
            get { return _filter; }
            set
            {
                if (string.Equals(_filter, value))
                    return;

                _filter = value;
                RaisePropertyChanged(nameof(Filter));

                if (string.IsNullOrEmpty(_filter))
                    SearchCommand.Execute();
            }
        }

        /// <summary>
        /// The unfiltered snapshot read in the constructor, open to subclasses.
        /// </summary>
        protected readonly TData[] AllData;

        private TData[] _data;
        public TData[] Data
        {
            get { return _data; }
            private set
            {
                if (Equals(_data, value))
                    return;

                _data = value;
                RaisePropertyChanged(nameof(Data));
            }
        }

        #endregion Properties

        #region Commands

        public MvxCommand SearchCommand { get; }

        #endregion Commands

        protected SearchableRepositoryDataViewModel(IDatabaseRepository<TData> databaseRepository)
        {
            AllData = databaseRepository.GetAll().ToArray();

            SearchCommand = new MvxCommand(OnSearchCommandExecute);
            // The first search runs from this constructor, so an OrderData override runs before a
            // derived constructor's body and must not rely on fields that body sets.
            SearchCommand.Execute();
        }

        /// <summary>
        /// The default key is 1 for every record. Since OrderBy is stable, the matches then keep
        /// the repository's order.
        /// </summary>
        protected virtual object OrderData(TData data)
        {
            return 1;
        }

        private void OnSearchCommandExecute()
        {
            if (!string.IsNullOrEmpty(Filter))
            {
                Analytics.TrackEvent("Search request", new Dictionary<string, string>
                {
                    { "type", typeof(TData).Name },
                    { "filter", Filter }
                });
            }

            Data = AllData.Where(d => d.DoesMatch(Filter)).OrderBy(OrderData).ToArray();
        }
    }
}
