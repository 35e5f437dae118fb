/*
 * Exposes each app preference as a typed property backed by the key-value settings store passed to
 * the constructor. Every getter reads the value stored under the property's own name and falls
 * back to a built-in default when nothing is stored yet. Every setter writes straight through to
 * the store, so there is no cached copy to keep in sync. The internal setters write under any key,
 * and a key equal to a property's name changes what that property returns.
 */
namespace PubgCompanion.Core.Services
{
    using Plugin.Settings.Abstractions;

    public class AppSettings : IAppSettings
    {
        /// <summary>
        /// Sole storage for every property; nothing is held in fields, so two instances over the
        /// same store see each other's writes.
        /// </summary>
        private readonly ISettings _settings;

        /// <summary>
        /// Reads 0 until a version has been stored.
        /// </summary>
        public int DataDatabaseVersion
        {
            // The key is the property name via nameof, so renaming a property also changes its key
            // and leaves any value saved under the old name unread.
            get { return this._settings.GetValueOrDefault(nameof(this.DataDatabaseVersion), default(int)); }
            set { this._settings.AddOrUpdateValue(nameof(this.DataDatabaseVersion), value); }
        }

        public string CompleteMaps
        {
            // Falls back to the text "[]" rather than null or an empty string when unset.
            get { return this._settings.GetValueOrDefault(nameof(this.CompleteMaps), "[]"); }
            set { this._settings.AddOrUpdateValue(nameof(this.CompleteMaps), value); }
        }

        public bool UnlockApp
        {
            get { return this._settings.GetValueOrDefault(nameof(this.UnlockApp), default(bool)); }
            set { this._settings.AddOrUpdateValue(nameof(this.UnlockApp), value); }
        }

        public string MapSettings
        {
            // Falls back to the text "{}" when unset.
            get { return this._settings.GetValueOrDefault(nameof(this.MapSettings), "{}"); }
            set { this._settings.AddOrUpdateValue(nameof(this.MapSettings), value); }
        }

        public bool UseOnlineMode
        {
            get { return this._settings.GetValueOrDefault(nameof(this.UseOnlineMode), default(bool)); }
            set { this._settings.AddOrUpdateValue(nameof(this.UseOnlineMode), value); }
        }

        public string SelectedLanguage
        {
            // Null means no language has been stored.
            get { return this._settings.GetValueOrDefault<string>(nameof(this.SelectedLanguage), null); }
            set { this._settings.AddOrUpdateValue(nameof(this.SelectedLanguage), value); }
        }

        public bool KeepScreenActive
        {
            // Unlike the other flags here, this one and the timer flags below default to true.
            get { return this._settings.GetValueOrDefault(nameof(this.KeepScreenActive), true); }
            set { this._settings.AddOrUpdateValue(nameof(this.KeepScreenActive), value); }
        }

        public bool ShowMapZoomSlider
        {
            get { return this._settings.GetValueOrDefault(nameof(this.ShowMapZoomSlider), true); }
            set { this._settings.AddOrUpdateValue(nameof(this.ShowMapZoomSlider), value); }
        }

        public bool TimerPlaySounds
        {
            get { return this._settings.GetValueOrDefault(nameof(this.TimerPlaySounds), true); }
            set { this._settings.AddOrUpdateValue(nameof(this.TimerPlaySounds), value); }
        }

        public string TimerSoundFileName
        {
            // The timer view model opens the embedded resource named PubgCompanion.Core.Sounds.
            // followed by this value, so the default resolves to
            // PubgCompanion.Core.Sounds.TempleBell.mp3.
            get { return this._settings.GetValueOrDefault(nameof(this.TimerSoundFileName), "TempleBell.mp3"); }
            set { this._settings.AddOrUpdateValue(nameof(this.TimerSoundFileName), value); }
        }

        public bool TimerVibrate
        {
            get { return this._settings.GetValueOrDefault(nameof(this.TimerVibrate), true); }
            set { this._settings.AddOrUpdateValue(nameof(this.TimerVibrate), value); }
        }

        public bool TimerEnableFirstAlertMark
        {
            get { return this._settings.GetValueOrDefault(nameof(this.TimerEnableFirstAlertMark), true); }
            set { this._settings.AddOrUpdateValue(nameof(this.TimerEnableFirstAlertMark), value); }
        }

        /// <summary>
        /// Alert marks are compared with the seconds left in a timer phase, so the defaults alert
        /// at 60, 30 and 10 seconds remaining.
        /// </summary>
        public int TimerFirstAlertMark
        {
            get { return this._settings.GetValueOrDefault(nameof(this.TimerFirstAlertMark), 60); }
            set { this._settings.AddOrUpdateValue(nameof(this.TimerFirstAlertMark), value); }
        }

        public bool TimerEnableSecondAlertMark
        {
            get { return this._settings.GetValueOrDefault(nameof(this.TimerEnableSecondAlertMark), true); }
            set { this._settings.AddOrUpdateValue(nameof(this.TimerEnableSecondAlertMark), value); }
        }

        public int TimerSecondAlertMark
        {
            get { return this._settings.GetValueOrDefault(nameof(this.TimerSecondAlertMark), 30); }
            set { this._settings.AddOrUpdateValue(nameof(this.TimerSecondAlertMark), value); }
        }

        public bool TimerEnableThirdAlertMark
        {
            get { return this._settings.GetValueOrDefault(nameof(this.TimerEnableThirdAlertMark), true); }
            set { this._settings.AddOrUpdateValue(nameof(this.TimerEnableThirdAlertMark), value); }
        }

        public int TimerThirdAlertMark
        {
            get { return this._settings.GetValueOrDefault(nameof(this.TimerThirdAlertMark), 10); }
            set { this._settings.AddOrUpdateValue(nameof(this.TimerThirdAlertMark), value); }
        }

        /// <summary>
        /// The zero alert has no mark value of its own; it fires when a phase runs down to zero.
        /// </summary>
        public bool TimerEnableZeroAlertMark
        {
            get { return this._settings.GetValueOrDefault(nameof(this.TimerEnableZeroAlertMark), true); }
            set { this._settings.AddOrUpdateValue(nameof(this.TimerEnableZeroAlertMark), value); }
        }

        /// <summary>
        /// Reads 0 until a count has been stored.
        /// </summary>
        public int AppStartCounter
        {
            get { return this._settings.GetValueOrDefault(nameof(this.AppStartCounter), default(int)); }
            set { this._settings.AddOrUpdateValue(nameof(this.AppStartCounter), value); }
        }

        public bool VerifiedUniqueID
        {
            get { return this._settings.GetValueOrDefault(nameof(this.VerifiedUniqueID), default(bool)); }
            set { this._settings.AddOrUpdateValue(nameof(this.VerifiedUniqueID), value); }
        }

        public AppSettings(ISettings settings)
        {
            this._settings = settings;
        }

        /// <summary>
        /// Writes by raw key, bypassing the typed properties; SetStringValue("MapSettings", v) has
        /// the same effect as setting MapSettings.
        /// </summary>
        internal void SetStringValue(string key, string value)
        {
            this._settings.AddOrUpdateValue(key, value);
        }

        internal void SetIntegerValue(string key, int value)
        {
            this._settings.AddOrUpdateValue(key, value);
        }

        internal void SetBooleanValue(string key, bool value)
        {
            this._settings.AddOrUpdateValue(key, value);
        }
    }
}
