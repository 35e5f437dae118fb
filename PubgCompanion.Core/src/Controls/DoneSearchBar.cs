/*
 * A SearchBar subclass that adds nothing beyond an empty constructor.
 */
using Xamarin.Forms;

namespace PubgCompanion.Core.Controls
{
    public class DoneSearchBar : SearchBar
    {
        #region Constructors

        public DoneSearchBar()
        {
        }

        #endregion
    }
}
