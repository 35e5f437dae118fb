// Stand-in for Plugin.SimpleAudioPlayer.Abstractions.ISimpleAudioPlayer: only the members this app calls.
using System.IO;

namespace Plugin.SimpleAudioPlayer.Abstractions
{
    public interface ISimpleAudioPlayer
    {
        bool IsPlaying { get; }

        bool Load(Stream audioStream);

        void Play();
    }
}
