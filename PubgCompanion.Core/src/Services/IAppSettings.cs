/*
 * Read-write app settings: database version, unlock and map state, online mode, language, screen
 * options, timer sound, vibration and alert marks, start counter and ID check.
 */
using Newtonsoft.Json;
using PubgCompanion.Core.Model;

namespace PubgCompanion.Core.Services
{
    public interface IAppSettings
    {
        int DataDatabaseVersion { get; set; }


        string CompleteMaps { get; set; }
        bool UnlockApp { get; set; }

        string MapSettings { get; set; } 
        bool UseOnlineMode { get; set; }
        string SelectedLanguage { get; set; }

        bool KeepScreenActive { get; set; }
        bool ShowMapZoomSlider { get; set; }

        bool TimerPlaySounds { get; set; }
        string TimerSoundFileName { get; set; }
        bool TimerVibrate { get; set; }

        /// <summary>
        /// The first three alert marks each pair an enable flag with an int value; the zero mark
        /// has only a flag.
        /// </summary>
        bool TimerEnableFirstAlertMark { get; set; }
        int TimerFirstAlertMark { get; set; }
        bool TimerEnableSecondAlertMark { get; set; }
        int TimerSecondAlertMark { get; set; }
        bool TimerEnableThirdAlertMark { get; set; }
        int TimerThirdAlertMark { get; set; }
        bool TimerEnableZeroAlertMark { get; set; }


        int AppStartCounter { get; set; }

        bool VerifiedUniqueID { get; set; }
    }
}
