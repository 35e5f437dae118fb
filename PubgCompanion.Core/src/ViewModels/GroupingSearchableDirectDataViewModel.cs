/*
 * Base class for grouped, searchable lists whose items arrive as the navigation parameter. Prepare
 * stores the array and runs SearchCommand. The search keeps the items whose DoesMatch accepts
 * Filter, passes them to the subclass's GroupData, sorts the groups by OrderGroupData and
 * publishes them as Data. Clearing Filter reruns the search at once; a non-empty filter takes
 * effect only when SearchCommand runs.
 */
using System;
using Microsoft.AppCenter.Analytics;
using PubgCompanion.Core.Model.Data;
using PubgCompanion.Core.Repositories;
using MvvmCross.Core.ViewModels;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PubgCompanion.Core.ViewModels {
	public abstract class GroupingSearchableDirectDataViewModel<TGroup, TData> : MvxViewModel<TData[]> where TGroup : ObservableCollection<TData> where TData : ISearchable {
		private string _filter;
		private TGroup[] _data;

		protected TData[] AllData { get; private set; }
		protected abstract IEnumerable<TGroup> GroupData (IEnumerable<TData> data);
		protected abstract object OrderGroupData (TGroup group);

		public string Filter {
			get { return _filter; }
			set {
				if (string.Equals (_filter, value)) {
					return;
				}

				_filter = value;
				RaisePropertyChanged ("Filter");

				if (string.IsNullOrEmpty (_filter)) {
					SearchCommand.Execute ();
				}
			}
		}

		public TGroup[] Data {
			get { return _data; }
			private set {
				if (Equals (_data, value)) {
					return;
				}

				_data = value;
				RaisePropertyChanged ("Data");
			}
		}

		public MvxCommand SearchCommand { get; }

		protected GroupingSearchableDirectDataViewModel () {
			SearchCommand = new MvxCommand (OnSearchCommandExecute);
		}

		public override void Prepare (TData[] data) {
			AllData = data;
			SearchCommand.Execute ();
		}

		private void OnSearchCommandExecute () {
			// Only non-empty filters are sent to Analytics.
			if (!string.IsNullOrEmpty (Filter)) {
				Analytics.TrackEvent ("Search request", new Dictionary<string, string> {
					{ "type", typeof (TData).Name },
					{ "filter", Filter }
				});
			}

			// DoesMatch is also called with a null or empty Filter; whether that matches is up to
			// the item. OrderBy is stable, so groups with equal keys keep the order GroupData gave
			// them.
			Data = GroupData (AllData.Where (d => d.DoesMatch (Filter))).OrderBy (OrderGroupData).ToArray ();
		}
	}
}
