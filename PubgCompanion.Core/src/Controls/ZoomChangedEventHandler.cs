/*
 * Passes the zoom value straight as a double, without an EventArgs wrapper.
 */
namespace PubgCompanion.Core.Controls
{
    public delegate void ZoomChangedEventHandler(object sender, double zoom);
}
