// Stand-in for Plugin.SimpleAudioPlayer's CrossSimpleAudioPlayer: players that load the sound's
// bytes and show on the screen (ScreenNotices) that they play.
using System.Collections.Generic;
using Plugin.SimpleAudioPlayer.Abstractions;

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        /// <summary>What the players did, for the screen stand-in ("playing sound (N bytes)"). Lock it when adding.</summary>
        public static readonly List<string> ScreenNotices = new List<string>();

        public static ISimpleAudioPlayer CreateSimpleAudioPlayer()
        {
            return new SimpleAudioPlayer();
        }
    }
}
