/*
 * Messenger message announcing an app-wide event; the only event defined is unlocking the app.
 */
using MvvmCross.Plugins.Messenger;

namespace PubgCompanion.Core.Model.Messages
{
    public class AppEvent : MvxMessage
    {
        public enum OccuredEvent
        {
            UnlockApp
        }

        public OccuredEvent Event { get; }

        public AppEvent(object sender, OccuredEvent e) : base(sender)
        {
            Event = e;
        }
    }
}
