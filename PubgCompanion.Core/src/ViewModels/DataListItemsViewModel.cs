/*
 * Item list grouped by category. GroupData yields one ItemGroup per distinct Category, built
 * lazily, in the order each category first appears in the filtered items.
 */
using Microsoft.AppCenter.Analytics;
using PubgCompanion.Core.Model.Data;
using PubgCompanion.Core.Repositories;
using System.Linq;
using System.Collections.Generic;

namespace PubgCompanion.Core.ViewModels {
	public class DataListItemsViewModel : GroupingSearchableRepositoryDataViewModel<ItemGroup, Item> {
		public DataListItemsViewModel(IItemDatabaseRepository databaseRepository) : base(databaseRepository) {}

		protected override IEnumerable<ItemGroup> GroupData (IEnumerable<Item> data) {
			foreach (var group in data.GroupBy (d => d.Category)) {
				var groupData = new ItemGroup ();

				foreach (var item in group) {
					groupData.Add (item);
				}

				yield return groupData;
			}
		}

		/// <summary>
		/// Returning 1 for every group gives all groups an equal ordering key.
		/// </summary>
		protected override object OrderGroupData (ItemGroup group) {
			return 1;
		}
	}
}
