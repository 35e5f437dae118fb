/*
 * Backs the settings page: it exposes the app settings, the version, and the current language and
 * sound for binding, and it builds commands that open action sheets, number prompts or other
 * pages. Choosing a language saves it, switches the localization culture and opens a fresh
 * settings page. Choosing a sound saves it and plays it as a preview. The timer prompts keep the
 * three alert marks at least 5 seconds apart by taking each prompt's accepted range from the
 * neighbouring marks. Purchase and error alerts are only subscribed between ViewAppeared and
 * ViewDisappeared, and restore failures reach the user through that error channel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Plugin.SimpleAudioPlayer;
using Plugin.SimpleAudioPlayer.Abstractions;
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Resources;
using PubgCompanion.Core.Services;

namespace PubgCompanion.Core.ViewModels
{
    public class SettingsViewModel : MvxViewModel
    {
        #region Sound File Names

        /// <summary>
        /// Keys are embedded resource file names, which are stored in Settings.TimerSoundFileName;
        /// values are the localized labels shown in the picker. The stored name must be one of
        /// these keys, because the CurrentSoundFile indexer throws KeyNotFoundException for any
        /// other name.
        /// </summary>
        private static readonly Dictionary<string, string> _soundFileMapping = new Dictionary<string, string>
        {
            { "AirHornBlast.mp3", AppResources.SettingsViewModel_SoundFileName_AirHornBlast },
            { "MultimediaAlert.mp3", AppResources.SettingsViewModel_SoundFileName_MultimediaAlert },
            { "Siren.mp3", AppResources.SettingsViewModel_SoundFileName_Siren },
            { "TempleBell.mp3", AppResources.SettingsViewModel_SoundFileName_TempleBell }
        };

        #endregion Sound File Names

        #region Attributes

        private readonly IMvxMessenger _messenger;
        private readonly IUserDialogs _userDialogs;
        private readonly IInAppPurchaseService _purchaseService;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Built once, hidden because AutoShow is false, and reused by the restore command, which
        /// sets its title before each show.
        /// </summary>
        private readonly IProgressDialog _progressDialog;
        /// <summary>
        /// One player serves every preview, so loading a new sound replaces the one loaded before.
        /// </summary>
        private readonly ISimpleAudioPlayer _alarmSoundPlayer;
        /// <summary>
        /// The tokens are kept in fields because MvvmCross messenger subscriptions are weak by
        /// default and live only as long as their token is referenced; ViewDisappeared also needs
        /// them to unsubscribe.
        /// </summary>
        private MvxSubscriptionToken _inAppPurchaseResponseSubscriptionToken;
        private MvxSubscriptionToken _errorMessageSubscriptionToken;

        #endregion Attributes

        #region Properties

        public string Version { get; }

        public IAppSettings Settings { get; }

        public string CurrentLanguage
        {
            get
            {
                // Only "en" and "de" show the plain native name; any other current culture gets
                // the same GetLanguageEntry_MapOnly suffix that the language picker puts on the
                // non-English, non-German entries.
                return CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() != "en" && CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() != "de"
                    ? string.Format("{0} [{1}]", CultureInfo.CurrentCulture.NativeName, AppResources.GetLanguageEntry_MapOnly)
                    : CultureInfo.CurrentCulture.NativeName;
            }
        }

        public string CurrentSoundFile => _soundFileMapping[this.Settings.TimerSoundFileName];

        public bool KeepScreenActive
        {
            get { return this.Settings.KeepScreenActive; }
            set
            {
                // It only acts on a real change, so setting the same value again shows no alert
                // and raises no notification.
                if (this.KeepScreenActive != value)
                {
                    this.Settings.KeepScreenActive = value;
                    // The reboot warning appears only when the option is switched on, not when it
                    // is switched off.
                    if (value)
                        _userDialogs.Alert(AppResources.AlertDialog_Message_RequireReboot, AppResources.AlertDialog_Title_Warning, AppResources.AlertDialog_Action_OK);
                    this.RaisePropertyChanged("KeepScreenActive");
                }
            }
        }

        #endregion Properties

        #region Commands

        public MvxCommand ChooseLanguageCommand { get; }

        public MvxCommand ChooseSoundfileCommand { get; }

        public MvxCommand<string> ChooseTimerTimeCommand { get; }

        public MvxCommand ShowInAppPurchasesCommand { get; }

        public MvxAsyncCommand RestorePurchasesCommand { get; }

        public MvxCommand ShowUsedSoftwareCommand { get; }

        public MvxCommand ShowPrivacyPolicyCommand { get; }

        public MvxCommand ShowImprintCommand { get; }

        #endregion Commands

        #region Constructors

        public SettingsViewModel(IMvxMessenger messenger, IUserDialogs userDialogs, IAppSettings appSettings, IVersionService versionService, IInAppPurchaseService purchaseService, IMvxNavigationService navigationService)
        {
            _messenger = messenger;
            _userDialogs = userDialogs;
            _purchaseService = purchaseService;
            _navigationService = navigationService;
            // IsDeterministic false gives a spinner without percentage, which suits the single
            // awaited restore call.
            _progressDialog = _userDialogs.Progress(new ProgressDialogConfig
            {
                Title = AppResources.ProgressDialog_Loading,
                IsDeterministic = false,
                AutoShow = false
            });

            _alarmSoundPlayer = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();

            // Read once at construction; Version is get-only and is never refreshed.
            this.Version = versionService.GetAppVersion();
            this.Settings = appSettings;

            this.ChooseLanguageCommand = new MvxCommand(this.OnChooseLanguageCommandExecute);
            this.ChooseSoundfileCommand = new MvxCommand(this.OnChooseSoundfileCommandExecute);
            this.ChooseTimerTimeCommand = new MvxCommand<string>(this.OnChooseTimerTimeCommandExecute);
            // The navigation commands capture the constructor parameter instead of the field; both
            // hold the same instance.
            this.ShowInAppPurchasesCommand = new MvxCommand(() => navigationService.Navigate<InAppPurchasingViewModel>());
            this.RestorePurchasesCommand = new MvxAsyncCommand(this.OnRestoreCommandExecute);
            this.ShowUsedSoftwareCommand = new MvxCommand(() => navigationService.Navigate<UsedSoftwareViewModel>());
            // LegalContentViewModel receives a two-element array, the title first and the content
            // second.
            this.ShowPrivacyPolicyCommand = new MvxCommand(() => navigationService.Navigate<LegalContentViewModel, string[]>(new string[] { AppResources.ViewCell_PrivacyPolicy, AppResources.PrivacyPolicy_Content }));
            this.ShowImprintCommand = new MvxCommand(() => navigationService.Navigate<LegalContentViewModel, string[]>(new string[] { AppResources.ViewCell_Imprint, AppResources.Imprint_Content }));


            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string> { { "viewModel", this.GetType().Name } });
        }

        #endregion Constructors

        #region Methods

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Raising Settings on every appearance makes each binding that reads through Settings
            // pick up the values it holds now.
            this.RaisePropertyChanged(() => this.Settings);
            // Purchase responses appear as a state alert on success and as an error alert
            // otherwise; both handlers run on the main thread, as UI alerts need.
            _inAppPurchaseResponseSubscriptionToken = _messenger.SubscribeOnMainThread<InAppPurchaseResponse>(response =>
            {
                _userDialogs.AlertAsync(response.Message,
                    response.Success ? AppResources.AlertDialog_Title_State : AppResources.AlertDialog_Title_Error,
                    AppResources.AlertDialog_Action_OK);
            });
            _errorMessageSubscriptionToken = _messenger.SubscribeOnMainThread<ErrorMessage>(error =>
            {
                _userDialogs.AlertAsync(error.Message, AppResources.AlertDialog_Title_Error,
                    AppResources.AlertDialog_Action_OK);
            });
        }

        public override void ViewDisappeared()
        {
            // Each ViewAppeared creates new subscriptions, so they must be dropped here or a page
            // shown again would alert twice.
            _messenger.Unsubscribe<InAppPurchaseResponse>(_inAppPurchaseResponseSubscriptionToken);
            _messenger.Unsubscribe<ErrorMessage>(_errorMessageSubscriptionToken);
            base.ViewDisappeared();
        }

        /// <summary>
        /// Adds one action sheet row; with optional true the label gets the map-only suffix. The
        /// row passes the culture's name, such as "pt-BR", to SetLanguage.
        /// </summary>
        private void GetLanguageEntry(ActionSheetConfig actionSheetConfig, CultureInfo cultureInfo, bool optional = true)
        {
            if (optional)
                actionSheetConfig.Add(
                    $"{cultureInfo.DisplayName} / {cultureInfo.NativeName} [{AppResources.GetLanguageEntry_MapOnly}]",
                    () => this.SetLanguage(cultureInfo.ToString()));
            else
                actionSheetConfig.Add(
                    $"{cultureInfo.DisplayName} / {cultureInfo.NativeName}",
                    () => this.SetLanguage(cultureInfo.ToString()));
        }

        private void SetLanguage(string language)
        {
            // The order matters: persist the choice, switch both the platform locale and the RESX
            // culture, then navigate. The new SettingsViewModel then reads its strings in the new
            // language.
            this.Settings.SelectedLanguage = language;
            Analytics.TrackEvent("Change app language", new Dictionary<string, string> { { "language", language } });
            var translateCulture = new CultureInfo(language);
            Mvx.Resolve<ILocalizeService>().SetLocale(translateCulture);
            AppResources.Culture =
                translateCulture; // set the RESX for resource localization

            // Opening a new instance re-runs the constructor and the property getters against the
            // updated AppResources.Culture.
            _navigationService.Navigate<SettingsViewModel>();
        }

        private void SetSoundfile(string soundfile)
        {
            this.Settings.TimerSoundFileName = soundfile;
            Analytics.TrackEvent("Change timer soundfile", new Dictionary<string, string> { { "soundfile", soundfile } });
            // The resource name is the namespace prefix plus the file key, for example
            // "PubgCompanion.Core.Sounds.Siren.mp3", looked up in the assembly that contains
            // MvxApp.
            var sfx = typeof(MvxApp).GetTypeInfo().Assembly.GetManifestResourceStream($"PubgCompanion.Core.Sounds.{soundfile}");
            _alarmSoundPlayer.Load(sfx);
            // The preview starts only when nothing is playing at that moment.
            if (!_alarmSoundPlayer.IsPlaying)
                _alarmSoundPlayer.Play();

            this.RaisePropertyChanged("CurrentSoundFile");
        }

        private void OnChooseLanguageCommandExecute()
        {
            var actionSheetConfig = new ActionSheetConfig { Title = AppResources.ViewCell_ChooseLanguage };
            actionSheetConfig.SetCancel(AppResources.AlertDialog_Action_Cancel);
            // English and German come first and without the suffix; every other language follows,
            // sorted by DisplayName and with the suffix.
            this.GetLanguageEntry(actionSheetConfig, new CultureInfo("en"), false);
            this.GetLanguageEntry(actionSheetConfig, new CultureInfo("de"), false);
            foreach (var cultureInfo in new[]
                {
                    "bg", "cs", "da", "el",
                    "es", "et", "fi", "fr",
                    "ga", "hr", "hu", "id",
                    "it", "lv", "nb", "nl",
                    "no", "pl", "pt-BR", "pt-PT",
                    "ro", "ru", "sl", "sr",
                    "sv-SE", "tr", "uk", "vi"
                }.Select(lang => new CultureInfo(lang))
                .OrderBy(c => c.DisplayName))
            {
                this.GetLanguageEntry(actionSheetConfig, cultureInfo);
            }
            _userDialogs.ActionSheet(actionSheetConfig);
        }

        private void OnChooseSoundfileCommandExecute()
        {
            var actionSheetConfig = new ActionSheetConfig { Title = AppResources.ViewCell_ChooseSoundfile };
            actionSheetConfig.SetCancel(AppResources.AlertDialog_Action_Cancel);
            foreach (var soundFile in _soundFileMapping)
            {
                // A C# foreach variable is fresh on each iteration, so each row's lambda keeps its
                // own file key.
                actionSheetConfig.Add(soundFile.Value, () => this.SetSoundfile(soundFile.Key));
            }
            _userDialogs.ActionSheet(actionSheetConfig);
        }

        private void OnChooseTimerTimeCommandExecute(string time)
        {
            var promptConfig = new PromptConfig
            {
                InputType = InputType.Number,
                OkText = AppResources.AlertDialog_Action_Accept,
                CancelText = AppResources.AlertDialog_Action_Cancel
            };

            // These defaults apply wherever no neighbouring mark narrows the range: the third
            // mark's floor and the first mark's ceiling.
            int minimumTime = 5;
            int maximumTime = 600;
            switch (time)
            {
                case "First":
                    {
                        promptConfig.Title = AppResources.ViewCell_ChooseTimerFirstTime;
                        // The first mark must be above the second. For example, a second mark of
                        // 60 allows 65 to 600.
                        minimumTime = this.Settings.TimerSecondAlertMark + 5;
                        promptConfig.OnAction = result =>
                        {
                            if (result.Ok)
                            {
                                this.Settings.TimerFirstAlertMark = Convert.ToInt32(result.Text);
                                this.RaisePropertyChanged("Settings");
                            }
                        };
                    }
                    break;
                case "Second":
                    {
                        promptConfig.Title = AppResources.ViewCell_ChooseTimerSecondTime;
                        minimumTime = this.Settings.TimerThirdAlertMark + 5;
                        // For example, a third mark of 30 and a first mark of 120 allow 35 to 115.
                        maximumTime = this.Settings.TimerFirstAlertMark - 5;
                        promptConfig.OnAction = result =>
                        {
                            if (result.Ok)
                            {
                                this.Settings.TimerSecondAlertMark = Convert.ToInt32(result.Text);
                                this.RaisePropertyChanged("Settings");
                            }
                        };
                    }
                    break;
                case "Third":
                    {
                        promptConfig.Title = AppResources.ViewCell_ChooseTimerThirdTime;
                        // The third mark must be below the second. For example, a second mark of
                        // 60 allows 5 to 55.
                        maximumTime = this.Settings.TimerSecondAlertMark - 5;
                        promptConfig.OnAction = result =>
                        {
                            if (result.Ok)
                            {
                                this.Settings.TimerThirdAlertMark = Convert.ToInt32(result.Text);
                                this.RaisePropertyChanged("Settings");
                            }
                        };
                    }
                    break;
            }

            // Any argument other than "First", "Second" or "Third" leaves Title empty, so no
            // prompt is shown.
            if (!string.IsNullOrEmpty(promptConfig.Title))
            {
                // The format string takes the minimum as {0} and the maximum as {1}.
                promptConfig.Message = string.Format(AppResources.SettingsViewModel_ChooseTimerTimeCommand_AlertMessage, minimumTime, maximumTime);

                // The handler captures minimumTime and maximumTime, so checks use the bounds
                // computed when the prompt opened. With 35 to 115, "30" and "abc" are invalid and
                // "90" is valid.
                promptConfig.OnTextChanged = args =>
                {
                    if (string.IsNullOrEmpty(args.Value))
                    {
                        args.IsValid = false;
                        return;
                    }
                    // Text that is not a valid Int32, such as a value too large for it, is invalid.
                    args.IsValid = int.TryParse(args.Value, out var value) && value >= minimumTime && value <= maximumTime;
                };
                _userDialogs.Prompt(promptConfig);
            }
        }

        /// <summary>
        /// Any exception from the restore call is published as an ErrorMessage, which the
        /// ViewAppeared subscription shows as an error alert.
        /// </summary>
        private async Task OnRestoreCommandExecute()
        {
            try
            {
                Analytics.TrackEvent("Restore command execution started");
                _progressDialog.Title = AppResources.ProgressDialog_RestoringPurchases;
                _progressDialog.Show();
                // The service is expected to report the outcome itself, as the
                // InAppPurchaseResponse handler suggests; this method only shows progress and
                // catches failures.
                await _purchaseService.RestoreUnlockAsync();
            }
            catch (Exception exception)
            {
                _messenger.Publish(new ErrorMessage(this, exception.Message, exception));
            }
            finally
            {
                // Runs on both success and failure, so the spinner never stays on screen; the
                // IsShowing check skips hiding a dialog that never appeared.
                if (_progressDialog.IsShowing)
                    _progressDialog.Hide();
            }
        }
        #endregion Methods

    }
}
