/*
 * Loads every record of a repository once and shows the matches as an array of groups. Each search
 * keeps the records that match Filter, lets the subclass split them into groups, sorts the groups
 * by a subclass key and replaces Data with the result. Clearing Filter searches at once, while any
 * other value waits for SearchCommand.
 */
using Microsoft.AppCenter.Analytics;
using MvvmCross.Core.ViewModels;
using PubgCompanion.Core.Model.Data;
using PubgCompanion.Core.Repositories;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PubgCompanion.Core.ViewModels
{
    public abstract class GroupingSearchableRepositoryDataViewModel<TGroup, TData> : MvxViewModel where TGroup : ObservableCollection<TData> where TData : ISearchable
    {
        #region Properties

        private string _filter;
        /// <summary>
        /// Only an empty or null value starts a search here; any other text is applied only when
        /// SearchCommand runs.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                if (string.Equals(_filter, value))
                    return;

                _filter = value;
                RaisePropertyChanged(nameof(Filter));

                if (String.IsNullOrEmpty(_filter))
                    SearchCommand.Execute();
            }
        }

        protected readonly TData[] AllData;

        private TGroup[] _data;
        public TGroup[] Data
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

        protected GroupingSearchableRepositoryDataViewModel(IDatabaseRepository<TData> databaseRepository)
        {
            AllData = databaseRepository.GetAll().ToArray();

            SearchCommand = new MvxCommand(OnSearchCommandExecute);
            // This runs the abstract GroupData and OrderGroupData before a derived constructor's
            // body, so overrides must not depend on fields that body sets.
            SearchCommand.Execute();
        }

        protected abstract IEnumerable<TGroup> GroupData(IEnumerable<TData> data);
        protected abstract object OrderGroupData(TGroup group);

        private void OnSearchCommandExecute()
        {
            if (!String.IsNullOrEmpty(Filter))
            {
                Analytics.TrackEvent("Search request", new Dictionary<string, string>
                {
                    { "type", typeof(TData).Name },
                    { "filter", Filter }
                });
            }

            // ToArray always yields a new array, so the reference check in the Data setter passes
            // and a change is raised after every search.
            Data = GroupData(AllData.Where(d => d.DoesMatch(Filter))).OrderBy(OrderGroupData).ToArray();
        }
    }
}
