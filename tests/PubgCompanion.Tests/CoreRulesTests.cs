/*
 * Checks two core rules without starting the app. PlatformCulture keeps only the language part of
 * a culture name, cut at either '-' or '_'. TileRequest fills a URL template from a tile index,
 * and the row it writes is counted from the other end of the level.
 */
using BruTile;
using PubgCompanion.Core.Helpers;
using PubgCompanion.Core.Model;
using Xunit;

namespace PubgCompanion.Tests
{
	public class CoreRulesTests
	{
		[Theory]
		[InlineData("gsw-CH", "gsw")]
		[InlineData("de_DE", "de")]
		[InlineData("en", "en")]
		public void PlatformCultureTakesTheLanguagePart(string name, string language)
		{
			Assert.Equal(language, new PlatformCulture(name).LanguageCode);
		}

		[Fact]
		public void TileRequestFlipsTheRowForTheTemplate()
		{
			// At level 2 there are 4 rows, so row 0 of the index is written as 3 (4 - 1 - 0),
			// while column 1 stays 1.
			var request = new TileRequest("http://tiles.test/{z}/{x}-{y}.png");
			Assert.Equal("http://tiles.test/2/1-3.png", request.GetUri(new TileInfo { Index = new TileIndex(1, 0, "2") }).ToString());
		}
	}
}
