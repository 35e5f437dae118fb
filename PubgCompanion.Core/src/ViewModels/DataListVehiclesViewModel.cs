/*
 * Vehicle list grouped by category. GroupData turns the filtered vehicles into one VehicleGroup
 * per distinct Category, in first-appearance order, and yields them lazily.
 */
using Microsoft.AppCenter.Analytics;
using PubgCompanion.Core.Model.Data;
using PubgCompanion.Core.Repositories;
using System.Linq;
using System.Collections.Generic;

namespace PubgCompanion.Core.ViewModels {
	public class DataListVehiclesViewModel : GroupingSearchableRepositoryDataViewModel<VehicleGroup, Vehicle> {
		public DataListVehiclesViewModel(IVehicleDatabaseRepository databaseRepository) : base(databaseRepository) {}

		protected override IEnumerable<VehicleGroup> GroupData (IEnumerable<Vehicle> data) {
			foreach (var group in data.GroupBy (d => d.Category)) {
				var groupData = new VehicleGroup ();

				foreach (var vehicle in group) {
					groupData.Add (vehicle);
				}

				yield return groupData;
			}
		}

		/// <summary>
		/// All groups share the key 1, so none is ordered before another by this value.
		/// </summary>
		protected override object OrderGroupData (VehicleGroup group) {
			return 1;
		}
	}
}
