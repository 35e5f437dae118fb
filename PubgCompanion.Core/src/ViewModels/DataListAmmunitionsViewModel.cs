/*
 * Ammunition list view model: it hands the injected ammunition repository to the searchable base
 * class and adds no behaviour of its own.
 */
using Microsoft.AppCenter.Analytics;
using PubgCompanion.Core.Model.Data;
using PubgCompanion.Core.Repositories;

namespace PubgCompanion.Core.ViewModels {
	public class DataListAmmunitionsViewModel : SearchableRepositoryDataViewModel<Ammunition> {
		public DataListAmmunitionsViewModel(IAmmunitionDatabaseRepository databaseRepository) : base(databaseRepository) {}
	}
}
