/*
 * Filters an array passed in at navigation and exposes the matches as Data. Prepare stores the
 * array and runs a first search. Later searches run through SearchCommand, or immediately when
 * Filter is cleared, and a non-empty filter is reported to analytics with the data type name.
 */
using Microsoft.AppCenter.Analytics;
using MvvmCross.Core.ViewModels;
using PubgCompanion.Core.Model.Data;
using System.Collections.Generic;
using System.Linq;

namespace PubgCompanion.Core.ViewModels
{
    public abstract class SearchableDirectDataViewModel<TData> : MvxViewModel<TData[]> where TData : ISearchable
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

        private TData[] _allData;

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

        protected SearchableDirectDataViewModel()
        {
            SearchCommand = new MvxCommand(OnSearchCommandExecute);
        }

        /// <summary>
        /// Prepare must run before any search, since _allData is null until then and Where would
        /// throw on it.
        /// </summary>
        public override void Prepare(TData[] data)
        {
            _allData = data;

            SearchCommand.Execute();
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

            // The matches keep the order of the passed array. Each search makes a new array, so
            // Data always raises a change.
            Data = _allData.Where(d => d.DoesMatch(Filter)).ToArray();
        }
    }
}
