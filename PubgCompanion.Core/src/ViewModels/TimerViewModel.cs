/*
 * Runs a countdown through a list of zone timings, one phase after another, and raises alerts at
 * configurable seconds-remaining marks. The start command builds a task whose loop ticks about
 * every 10 ms, deriving the remaining time, display text and progress from a shared target moment.
 * The add and subtract commands shift that target while it runs. Reset and leaving the view only
 * set a cancel flag; the loop notices it on its next tick, and its finally block re-enables Start
 * and disables Reset. Each alert plays the configured sound and vibrates, as the settings allow.
 */
namespace PubgCompanion.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AppCenter.Analytics;
    using MvvmCross.Core.Navigation;
    using MvvmCross.Core.ViewModels;
    using Plugin.SimpleAudioPlayer;
    using Plugin.SimpleAudioPlayer.Abstractions;
    using Plugin.Vibrate;
    using PubgCompanion.Core.Model.Data;
    using PubgCompanion.Core.Repositories;
    using PubgCompanion.Core.Services;

    public class TimerViewModel : MvxViewModel
    {
        private readonly IAppSettings _appSettings;
        private readonly IPlayzoneTimingsDatabaseRepository _databaseRepository;
        /// <summary>
        /// Loaded once with the sound named in settings at construction, so changing the sound
        /// setting later does not affect this instance.
        /// </summary>
        private readonly ISimpleAudioPlayer _alarmSoundPlayer;

        /// <summary>
        /// Read once in the constructor; phases run in array order.
        /// </summary>
        private PlayzoneTiming[] _timings;

        // Async Thread
        private bool _cancelAsyncThread;
        private DateTime _startTime;
        /// <summary>
        /// Moment the current phase ends; the loop reads it on every tick, and the add and subtract
        /// commands move it.
        /// </summary>
        private DateTime _targetTime;
        private Task _asyncThread;

        // Backing Fields
        private PlayzoneTiming _activeTiming;
        /// <summary>
        /// Text in minutes:seconds.milliseconds form, as the loop writes it.
        /// </summary>
        private string _currentTimer = "00:00.000";
        /// <summary>
        /// Share of the current phase still left, where 1 means the full phase remains.
        /// </summary>
        private double _progress = 1;
        private bool _allowStartCommandExecute = true;
        private bool _allowResetCommandExecute;

        public TimerViewModel(
            IAppSettings appSettings,
            IMvxNavigationService navigationService,
            IPlayzoneTimingsDatabaseRepository databaseRepository)
        {
            this._appSettings = appSettings;
            this._databaseRepository = databaseRepository;

            this._timings = this._databaseRepository.GetAll().ToArray();

            // With the default sound file this opens PubgCompanion.Core.Sounds.TempleBell.mp3 from
            // the assembly holding MvxApp.
            Stream stream = typeof(MvxApp)
                .GetTypeInfo()
                .Assembly
                .GetManifestResourceStream($"PubgCompanion.Core.Sounds.{this._appSettings.TimerSoundFileName}");

            this._alarmSoundPlayer = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            this._alarmSoundPlayer.Load(stream);

            this.StartTimerCommand = new MvxCommand(this.OnStartTimerCommandExecute);
            this.ResetTimerCommand = new MvxCommand(this.OnResetTimerCommandExecute);

            // Moving the target only matters during a running phase, since each new phase sets the
            // target afresh from its own length.
            this.SubSecondCommand = new MvxCommand(() => this._targetTime = this._targetTime.AddSeconds(-1));
            this.AddSecondCommand = new MvxCommand(() => this._targetTime = this._targetTime.AddSeconds(1));

            this.ShowSettingsCommand = new MvxCommand(() => navigationService.Navigate<SettingsViewModel>());

            // Starts the view on the placeholder timing before any phase has run.
            this.InvokeStateChanged();

            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string>
            {
                { "viewModel", this.GetType().Name }
            });
        }

        public PlayzoneTiming ActiveTiming
        {
            get { return this._activeTiming; }
            private set
            {
                if (Equals(this._activeTiming, value))
                {
                    return;
                }

                this._activeTiming = value;
                this.RaisePropertyChanged(nameof(this.ActiveTiming));
            }
        }

        public string CurrentTimer
        {
            get { return this._currentTimer; }
            private set
            {
                if (string.Equals(this._currentTimer, value))
                {
                    return;
                }

                this._currentTimer = value;
                this.RaisePropertyChanged(nameof(this.CurrentTimer));
            }
        }

        public double Progress
        {
            get { return this._progress; }
            private set
            {
                if (this._progress == value)
                {
                    return;
                }

                this._progress = value;
                this.RaisePropertyChanged(nameof(this.Progress));
            }
        }

        public bool AllowStartCommandExecute
        {
            get { return this._allowStartCommandExecute; }
            private set
            {
                if (this._allowStartCommandExecute == value)
                {
                    return;
                }

                this._allowStartCommandExecute = value;
                this.RaisePropertyChanged(nameof(this.AllowStartCommandExecute));
            }
        }

        public bool AllowResetCommandExecute
        {
            get { return this._allowResetCommandExecute; }
            private set
            {
                if (this._allowResetCommandExecute == value)
                {
                    return;
                }

                this._allowResetCommandExecute = value;
                this.RaisePropertyChanged(nameof(this.AllowResetCommandExecute));
            }
        }

        public MvxCommand StartTimerCommand { get; }

        public MvxCommand ResetTimerCommand { get; }

        public MvxCommand SubSecondCommand { get; }

        public MvxCommand AddSecondCommand { get; }

        public MvxCommand ShowSettingsCommand { get; }

        /// <summary>
        /// Stops a running countdown within about one tick when the view goes away; no alert fires
        /// for the cut-off phase.
        /// </summary>
        public override void ViewDisappeared()
        {
            this._cancelAsyncThread = true;

            base.ViewDisappeared();
        }

        private void OnStartTimerCommandExecute()
        {
            // Clears any earlier cancel so the new loop can run.
            this._cancelAsyncThread = false;

            this._asyncThread = new Task(async () =>
            {
                try
                {
                    Analytics.TrackEvent("Start new timer");

                    this._startTime = DateTime.Now;
                    // Start stays off and Reset on until the finally block below runs.
                    this.AllowStartCommandExecute = false;
                    this.AllowResetCommandExecute = true;

                    foreach (var timing in this._timings)
                    {
                        if (this._cancelAsyncThread)
                        {
                            break;
                        }

                        this.ActiveTiming = timing;
                        // Saved before the loop can stretch the length, so it can be put back
                        // afterwards.
                        var timeInSeconds = timing.TimeInSeconds;

                        // A mark starts as "already played" when it is disabled or lies beyond
                        // the phase length. For example, a 45 s phase with a 60 s mark never
                        // alerts for that mark.
                        bool firstAlarmPlayed = this.ActiveTiming.TimeInSeconds < this._appSettings.TimerFirstAlertMark ||
                            !this._appSettings.TimerEnableFirstAlertMark;

                        bool secondAlarmPlayed = this.ActiveTiming.TimeInSeconds < this._appSettings.TimerSecondAlertMark ||
                            !this._appSettings.TimerEnableSecondAlertMark;

                        bool thirdAlarmPlayed = this.ActiveTiming.TimeInSeconds < this._appSettings.TimerThirdAlertMark ||
                            !this._appSettings.TimerEnableThirdAlertMark;

                        // Each phase counts from now, so the time spent in earlier phases or
                        // delays is not carried over.
                        this._targetTime = DateTime.Now.AddSeconds(this.ActiveTiming.TimeInSeconds);
                        while (DateTime.Now < this._targetTime)
                        {
                            if (this._cancelAsyncThread)
                            {
                                break;
                            }

                            // Remaining time of the phase; it can exceed the phase length after
                            // seconds were added.
                            var currentTarget = this._targetTime - DateTime.Now;
                            // Keeps Progress at or below 1 after seconds were added. The new
                            // length is stored in the shared timing object until the phase ends.
                            // The alert flags are recomputed for that length.
                            if (currentTarget.TotalSeconds > this.ActiveTiming.TimeInSeconds)
                            {
                                this.ActiveTiming.TimeInSeconds = currentTarget.TotalSeconds;

                                firstAlarmPlayed = this.ActiveTiming.TimeInSeconds < this._appSettings.TimerFirstAlertMark ||
                                    !this._appSettings.TimerEnableFirstAlertMark;

                                secondAlarmPlayed = this.ActiveTiming.TimeInSeconds < this._appSettings.TimerSecondAlertMark ||
                                    !this._appSettings.TimerEnableSecondAlertMark;

                                thirdAlarmPlayed = this.ActiveTiming.TimeInSeconds < this._appSettings.TimerThirdAlertMark ||
                                    !this._appSettings.TimerEnableThirdAlertMark;
                            }

                            // Uses TimeSpan components, so 75.5 s left shows as 01:15.500; any
                            // whole hours would not be shown.
                            this.CurrentTimer = $"{currentTarget.Minutes:D2}:{currentTarget.Seconds:D2}.{currentTarget.Milliseconds:D3}";
                            // Remaining share of the phase, for example 30 s left of a 120 s phase
                            // gives 0.25.
                            this.Progress = 1d / this.ActiveTiming.TimeInSeconds * currentTarget.TotalSeconds;

                            // The else-if chain allows at most one alert per tick, so if two marks
                            // are crossed at once, such as after removing seconds, the second one
                            // fires on the next tick about 10 ms later.
                            if (!firstAlarmPlayed && currentTarget.TotalSeconds <= this._appSettings.TimerFirstAlertMark)
                            {
                                this.InvokeNotification();
                                firstAlarmPlayed = true;
                            }
                            else if (!secondAlarmPlayed && currentTarget.TotalSeconds <= this._appSettings.TimerSecondAlertMark)
                            {
                                this.InvokeNotification();
                                secondAlarmPlayed = true;
                            }
                            else if (!thirdAlarmPlayed && currentTarget.TotalSeconds <= this._appSettings.TimerThirdAlertMark)
                            {
                                this.InvokeNotification();
                                thirdAlarmPlayed = true;
                            }

                            // Ticks about every 10 ms, which sets how quickly the text, progress
                            // and cancel flag are picked up.
                            await Task.Delay(10);
                        }

                        // Later starts count the phase down from its own length again.
                        timing.TimeInSeconds = timeInSeconds;

                        // A phase that ran down to zero, not one ended by a reset or by leaving
                        // the view, alerts when the zero alert is on.
                        if (this._appSettings.TimerEnableZeroAlertMark && !this._cancelAsyncThread)
                        {
                            this.InvokeNotification();
                        }
                    }
                }
                finally
                {
                    // Runs after the phases finish, after a cancel, or when the loop throws, so
                    // Start is always offered again.
                    this.AllowStartCommandExecute = true;
                    this.AllowResetCommandExecute = false;
                }
            });

            // Swaps in the placeholder timing and re-announces both command flags before the loop
            // starts replacing the timing.
            this.InvokeStateChanged();
            this._asyncThread.Start();
        }

        /// <summary>
        /// Only requests a stop; the loop exits on its next tick and then re-enables Start in its
        /// finally block.
        /// </summary>
        private void OnResetTimerCommandExecute()
        {
            this._cancelAsyncThread = true;
            // Shows the placeholder at once, and the loop does not set a timing again after it
            // sees the cancel flag.
            this.InvokeStateChanged();
        }

        private void InvokeStateChanged()
        {
            // Placeholder timing shown while no phase is active; the loop replaces it with each
            // real phase.
            this.ActiveTiming = new PlayzoneTiming
            {
                Title = "PlayzoneTiming_Default_Title",
                Description = "PlayzoneTiming_Default_Description"
            };

            this.RaisePropertyChanged(nameof(this.AllowStartCommandExecute));
            this.RaisePropertyChanged(nameof(this.AllowResetCommandExecute));
        }

        private void InvokeNotification()
        {
            // A sound already playing is not restarted, so alerts close together do not cut each
            // other off.
            if (this._appSettings.TimerPlaySounds &&
                !this._alarmSoundPlayer.IsPlaying)
            {
                this._alarmSoundPlayer.Play();
            }

            var vibrate = CrossVibrate.Current;
            if (this._appSettings.TimerVibrate &&
                vibrate.CanVibrate)
            {
                // Each alert vibrates for one second when the setting is on and the device can
                // vibrate.
                vibrate.Vibration(TimeSpan.FromSeconds(1));
            }
        }
    }
}
