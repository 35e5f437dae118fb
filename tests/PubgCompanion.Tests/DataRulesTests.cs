/*
 * Checks data rules on their own: an item group's short category code, the sorting of playzone
 * timings, and how an item matches a search text.
 */
using System.Collections.Generic;
using PubgCompanion.Core.Model.Data;
using Xunit;

namespace PubgCompanion.Tests
{
	public class DataRulesTests
	{
		/// <summary>
		/// "Assault Rifle Ammunition Box" has four capitals but the expected code is ARA, and a
		/// group with no items gives "?".
		/// </summary>
		[Theory]
		[InlineData("Boost Items", "BI")]
		[InlineData("Assault Rifle Ammunition Box", "ARA")]
		[InlineData("", "?")]
		public void ItemGroupShortCategoryTakesTheCapitals(string category, string expected)
		{
			var group = new ItemGroup();
			// The empty case adds no item at all, so the group has no category to read.
			if (category != "")
				group.Add(new Item { Category = category });
			Assert.Equal(expected, group.ShortCategory);
		}

		[Fact]
		public void PlayzoneTimingsSortByOrder()
		{
			var timings = new List<PlayzoneTiming>
			{
				new PlayzoneTiming { Order = 3, TimeInSeconds = 10 },
				new PlayzoneTiming { Order = 1, TimeInSeconds = 300 },
				new PlayzoneTiming { Order = 2, TimeInSeconds = 20 },
			};
			timings.Sort();
			Assert.Equal(new[] { 1, 2, 3 }, timings.ConvertAll(t => t.Order));
		}

		[Fact]
		public void ItemSearchMatchesAnyFieldIgnoringCase()
		{
			var item = new Item { Name = "Energy Drink", Category = "Boost Items", Capacity = 4 };
			// A null search matches every item, and each field is compared without regard to case.
			Assert.True(item.DoesMatch(null));
			Assert.True(item.DoesMatch("energy"));
			Assert.True(item.DoesMatch("BOOST"));
			Assert.False(item.DoesMatch("helmet"));
		}
	}
}
