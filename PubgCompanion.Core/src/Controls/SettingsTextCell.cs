/*
 * Sealed TextCell subclass whose constructor adds nothing to the base.
 */
using Xamarin.Forms;

namespace PubgCompanion.Core.Controls
{
	public sealed class SettingsTextCell : TextCell
	{
		public SettingsTextCell() : base()
		{
		}
	}
}
