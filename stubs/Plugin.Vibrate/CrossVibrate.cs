// Stand-in for Plugin.Vibrate: the vibrator shows on the screen (ScreenNotices) that it vibrates.
using System;
using System.Collections.Generic;

namespace Plugin.Vibrate
{
    public static class CrossVibrate
    {
        /// <summary>What the vibrator did, for the screen stand-in ("vibrating for N ms"). Lock it when adding.</summary>
        public static readonly List<string> ScreenNotices = new List<string>();

        public static IVibrate Current { get; } = new Vibrator();
    }

    public interface IVibrate
    {
        bool CanVibrate { get; }

        void Vibration(TimeSpan duration);
    }

    internal sealed class Vibrator : IVibrate
    {
        public bool CanVibrate => true;

        public void Vibration(TimeSpan duration)
        {
            lock (CrossVibrate.ScreenNotices)
                CrossVibrate.ScreenNotices.Add($"vibrating for {(long)duration.TotalMilliseconds} ms");
        }
    }
}
