/*
 * Equipment list grouped by category. GroupData builds one EquipmentGroup for each distinct
 * Category, in the order each category first appears in the data.
 */
using Microsoft.AppCenter.Analytics;
using PubgCompanion.Core.Model.Data;
using PubgCompanion.Core.Repositories;
using System.Linq;
using System.Collections.Generic;

namespace PubgCompanion.Core.ViewModels {
	public class DataListEquipmentsViewModel : GroupingSearchableRepositoryDataViewModel<EquipmentGroup, Equipment> {
		public DataListEquipmentsViewModel(IEquipmentDatabaseRepository databaseRepository) : base(databaseRepository) {}

		protected override IEnumerable<EquipmentGroup> GroupData (IEnumerable<Equipment> data) {
			// The yield makes grouping lazy: no group is built until the result is enumerated.
			foreach (var group in data.GroupBy (d => d.Category)) {
				var groupData = new EquipmentGroup ();

				foreach (var equipment in group) {
					groupData.Add (equipment);
				}

				yield return groupData;
			}
		}

		/// <summary>
		/// The constant key 1 means groups are not ranked against each other by this value.
		/// </summary>
		protected override object OrderGroupData (EquipmentGroup group) {
			return 1;
		}
	}
}
