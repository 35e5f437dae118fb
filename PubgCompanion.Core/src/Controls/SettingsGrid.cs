/*
 * Grid with three columns set up in advance: the two outer columns size to their content and the
 * middle one takes the remaining width.
 */
using Xamarin.Forms;

namespace PubgCompanion.Core.Controls
{
	public class SettingsGrid : Grid
	{
		public SettingsGrid() : base()
		{
			ColumnDefinitions.Add(new ColumnDefinition()
			{
				Width = GridLength.Auto,
			});

			ColumnDefinitions.Add(new ColumnDefinition()
			{
				Width = GridLength.Star,
			});

			ColumnDefinitions.Add(new ColumnDefinition()
			{
				Width = GridLength.Auto,
			});
		}
	}
}
