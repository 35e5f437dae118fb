/*
 * Attachment list grouped by category. GroupData makes one AttachmentGroup per distinct Category,
 * in the order each category first appears, because GroupBy keeps first-occurrence order.
 */
using Microsoft.AppCenter.Analytics;
using PubgCompanion.Core.Model.Data;
using PubgCompanion.Core.Repositories;
using System.Linq;
using System.Collections.Generic;

namespace PubgCompanion.Core.ViewModels {
	public class DataListAttachmentsViewModel : GroupingSearchableRepositoryDataViewModel<AttachmentGroup, Attachment> {
		public DataListAttachmentsViewModel(IAttachmentDatabaseRepository databaseRepository) : base(databaseRepository) {}

		protected override IEnumerable<AttachmentGroup> GroupData (IEnumerable<Attachment> data) {
			foreach (var group in data.GroupBy (d => d.Category)) {
				var groupData = new AttachmentGroup ();

				foreach (var attachment in group) {
					groupData.Add (attachment);
				}

				yield return groupData;
			}
		}

		/// <summary>
		/// Every group gets the same key, 1, so this key never places one category ahead of
		/// another.
		/// </summary>
		protected override object OrderGroupData (AttachmentGroup group) {
			return 1;
		}
	}
}
