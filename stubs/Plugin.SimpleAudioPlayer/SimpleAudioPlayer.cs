// Stand-in for Plugin.SimpleAudioPlayer's player: Load reads the sound, Play shows a notice and
// counts as playing for a fixed two seconds (the sounds are short alerts).
using System;
using System.Diagnostics;
using System.IO;
using Plugin.SimpleAudioPlayer.Abstractions;

namespace Plugin.SimpleAudioPlayer
{
    internal sealed class SimpleAudioPlayer : ISimpleAudioPlayer
    {
        /// <summary>
        /// Play counts as playing for this fixed span whatever the sound's length, and no sound is
        /// heard; the library's player reports its actual playback.
        /// </summary>
        private static readonly TimeSpan PlayLength = TimeSpan.FromSeconds(2);

        private readonly object _gate = new object();
        private byte[] _sound;
        private long _playStarted = -1;

        public bool IsPlaying
        {
            get
            {
                lock (_gate)
                    return _playStarted >= 0 && Stopwatch.GetElapsedTime(_playStarted) < PlayLength;
            }
        }

        public bool Load(Stream audioStream)
        {
            if (audioStream == null)
                return false;
            var bytes = new MemoryStream();
            audioStream.CopyTo(bytes);
            lock (_gate)
                _sound = bytes.ToArray();
            return true;
        }

        public void Play()
        {
            int length;
            lock (_gate)
            {
                if (_sound == null)
                    return;
                length = _sound.Length;
                _playStarted = Stopwatch.GetTimestamp();
            }
            lock (CrossSimpleAudioPlayer.ScreenNotices)
                CrossSimpleAudioPlayer.ScreenNotices.Add($"playing sound ({length} bytes)");
        }
    }
}
