/*
 * View model for the map download screen. Prepare receives the map identifier. The download
 * command probes randomly chosen servers with HEAD requests, deletes the map's existing database
 * and starts the download service, which writes to that database path. The service's progress and
 * finish events, hooked only while the view is visible, update the progress text. When the
 * download ends, the model either navigates to the map or publishes an ErrorMessage, shown as an
 * alert. AllowMapDownload reads the service's IsRunning, so the command returns early while a
 * download runs.
 */
using System;
using System.Net;
using System.Threading.Tasks;

using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;

using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;

using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Resources;

namespace PubgCompanion.Core.ViewModels {
	public class DownloadMapViewModel : MvxViewModel<string> {
		/// <summary>
		/// Some entries repeat, so a random pick chooses those hosts more often; for example, a
		/// host listed 3 times out of 7 is picked with a chance of 3/7. The environment variable
		/// MAP_DOWNLOAD_SERVERS (base URLs separated by ';') replaces the list when it is set.
		/// </summary>
		internal static string[] AvailableDownloadServers => Environment.GetEnvironmentVariable ("MAP_DOWNLOAD_SERVERS")?.Split (new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[] { "https://maps-a.example/pubg-map/", "https://maps-a.example/pubg-map/", "https://maps-a.example/pubg-map/", "https://maps-b.example/pubg-map/", "http://maps-c.example/pubg-map/", "http://maps-c.example/pubg-map/", "http://maps-c.example/pubg-map/" };

		private readonly IMvxMessenger _messenger;
		private readonly IUserDialogs _userDialogs;

		private readonly IMvxNavigationService _navigationService;
		private readonly IFileDownloadService _downloadService;
		private readonly ISQLiteService _databaseService;

		/// <summary>
		/// The token is kept so ViewDisappeared can remove the error-alert subscription made in
		/// ViewAppeared.
		/// </summary>
		private MvxSubscriptionToken _errorMessageSubscriptionToken;


		private string _mapIdentifier;

		public string Title {
			get { return _title; }
			private set {
				if (string.Equals (_title, value)) {
					return;
				}

				_title = value;
				RaisePropertyChanged("Title");
			}
		}

		private double _downloadProgress;
		private long _bytesWritten;
		private long _totalBytes;
		private string _title;

		/// <summary>
		/// Until the total size is known, a placeholder is shown. Example: 5,242,880 bytes of
		/// 20,971,520 at progress 0.25 gives "5.00 MB / 20.00 MB (25.00%)" followed by the speed.
		/// </summary>
		public string DownloadProgressText {
			get {
				if ((_downloadService == null) || (_totalBytes <= 0)) {
					return AppResources.DownloadMapViewModel_DownloadProgressText_DetermineDownloadSize;
				} else {
					return $"{_bytesWritten / 1024f / 1024:F2} MB / {_totalBytes / 1024f / 1024:F2} MB ({DownloadProgress * 100:F2}%){DetermineDownloadSpeed()}";
				}
			}
		}

		/// <summary>
		/// The setter also raises changes for ShowDownloadProgress and DownloadProgressText,
		/// because both are read from the same download state.
		/// </summary>
		public double DownloadProgress {
			get { return _downloadProgress; }
			private set {
				if (_downloadProgress == value) {
					return;
				}

				_downloadProgress = value;

				RaisePropertyChanged("DownloadProgress");
				RaisePropertyChanged("ShowDownloadProgress");
				RaisePropertyChanged("DownloadProgressText");
			}
		}

		public bool ShowDownloadProgress {
			get { return ((_downloadService != null) && (_downloadService.IsRunning)); }
		}

		/// <summary>
		/// This value has no backing field. It changes only through IsRunning, so the command and
		/// OnDownloadFinished raise its change by hand to make bindings read it again.
		/// </summary>
		public bool AllowMapDownload {
			get { return !ShowDownloadProgress; }
		}

		public MvxAsyncCommand<string> DownloadMapDataCommand { get; }

		public DownloadMapViewModel (IMvxMessenger messenger, IUserDialogs userDialogs, IMvxNavigationService navigationService, IFileDownloadService downloadService, ISQLiteService databaseService) {
			_messenger = messenger;
			_userDialogs = userDialogs;

			_navigationService = navigationService;
			_downloadService = downloadService;
			_databaseService = databaseService;

			DownloadMapDataCommand = new MvxAsyncCommand<string>((postfix) => OnDownloadMapDataCommandExecute (postfix));
		}

		public override void Prepare (string parameter) {
			Analytics.TrackEvent ("Show ViewModel", new System.Collections.Generic.Dictionary<string, string> { { "viewModel", $"{GetType ().Name}->{parameter}" } });

			// Capitalises the first character, so "erangel" becomes "Erangel". An empty parameter
			// throws IndexOutOfRangeException here.
			Title = parameter [0].ToString ().ToUpper () + parameter.Substring (1);
			_mapIdentifier = parameter;
		}

		public override void ViewAppeared () {
			base.ViewAppeared ();

			// The handlers are attached here and detached in ViewDisappeared, so progress and
			// finish events affect this view model only while its view is shown.
			_downloadService.DownloadProgressChanged += OnDownloadProgressChanged;
			_downloadService.DownloadFinished += OnDownloadFinished;

			// A strong reference keeps the subscription alive until the explicit Unsubscribe call.
			_errorMessageSubscriptionToken = _messenger.SubscribeOnMainThread<ErrorMessage> (error => _userDialogs.AlertAsync (error.Message, AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK), MvxReference.Strong);
		}

		public override void ViewDisappeared () {
			_messenger.Unsubscribe<ErrorMessage> (_errorMessageSubscriptionToken);

			base.ViewDisappeared ();

			_downloadService.DownloadProgressChanged -= OnDownloadProgressChanged;
			_downloadService.DownloadFinished -= OnDownloadFinished;
		}

		private async Task OnDownloadMapDataCommandExecute (string postfix) {
			if (!AllowMapDownload) {
				return;
			}

			RaisePropertyChanged ("AllowMapDownload");

			var r = new Random ();

			string basePath = string.Empty;
			int counter = 0;
			// At most three probes are made. Each one picks a server independently, so the same
			// host can be probed twice. With an empty postfix the URL is base + identifier +
			// ".mbtiles".
			while ((string.IsNullOrEmpty (basePath)) && (counter < 3)) {
				var checkPath = $"{AvailableDownloadServers [r.Next (AvailableDownloadServers.Length)]}{_mapIdentifier}{postfix}.mbtiles";

				if (await UrlExists (checkPath)) {
					basePath = checkPath;
				} else {
					Analytics.TrackEvent ("Server path not available", new System.Collections.Generic.Dictionary<string, string> { { "server path", checkPath } });
				}

				counter++;
			}

			// If no probe succeeded, an error alert is published and nothing is deleted or
			// downloaded.
			if (string.IsNullOrEmpty (basePath)) {
				_messenger.Publish (new ErrorMessage (this, AppResources.DownloadMapViewModel_OnDownloadMapDataCommandExecute_NoServerRespondingError));
				return;
			} else {
				try {
					// The old map database is deleted before the new file is written to the same
					// path from GetDatabasePath. Any exception from these steps is published as an
					// ErrorMessage.
					_databaseService.DeleteDatabase (Database.Map, _mapIdentifier);

					Analytics.TrackEvent ("Starting map download", new System.Collections.Generic.Dictionary<string, string> { { "server url", basePath } });
					_downloadService.StartDownload (basePath, _databaseService.GetDatabasePath (Database.Map, _mapIdentifier));

					RaisePropertyChanged ("AllowMapDownload");
				} catch (Exception exception) {
					_messenger.Publish (new ErrorMessage (this, exception.Message, exception));
					RaisePropertyChanged ("AllowMapDownload");
				}
			}
		}

		/// <summary>
		/// Sends a HEAD request and reports true only when a response arrives. A WebException,
		/// which also covers HTTP error statuses, yields false; other exceptions propagate. The
		/// response is disposed either way.
		/// </summary>
		private async Task<bool> UrlExists (string url) {
			bool result = false;

			WebRequest webRequest = WebRequest.Create (url);
			webRequest.Method = "HEAD";

			HttpWebResponse response = null;
			try {
				response = (HttpWebResponse)await webRequest.GetResponseAsync ();
				result = true;
			} catch (WebException) {
			} finally {
				response?.Dispose ();
			}

			return result;
		}

		private void OnDownloadProgressChanged (object sender, double progress, long bytesWritten, long totalBytes) {
			_bytesWritten = bytesWritten;
			_totalBytes = totalBytes;

			// The incoming progress is scaled by 0.01: 42.5 becomes 0.425, which the text shows as
			// 42.50%.
			DownloadProgress = 0.01f * progress;
		}

		private void OnDownloadFinished (object sender, bool success, string errorMessage) {
			if (success) {
				// Opens the map only when the download succeeded. On failure the error message is
				// shown as an alert.
				_navigationService.Navigate<MapViewModel, string> (_mapIdentifier);
			} else {
				_messenger.Publish (new ErrorMessage (this, errorMessage));
			}

			RaisePropertyChanged ("AllowMapDownload");
		}

		private string DetermineDownloadSpeed () {
			// Speed is bytes written divided by the seconds since StartTimestamp. Example:
			// 3,145,728 bytes in 2 s is 1,572,864 B/s, above 1,048,576, so the text is " - 1.50
			// MB/s". A default timestamp gives an empty suffix.
			if (_downloadService.StartTimestamp != default (DateTime)) {
				var speed = _bytesWritten / (DateTime.Now - _downloadService.StartTimestamp).TotalSeconds;

				if (speed > 1024 * 1024 * 1024) {
					return $" - {speed / 1024 / 1024 / 1024:F2} GB/s";
				} else if (speed > 1024 * 1024) {
					return $" - {speed / 1024 / 1024:F2} MB/s";
				} else if (speed > 1024) {
					return $" - {speed / 1024:F2} KB/s";
				} else {
					return $" - {speed:F2} Byte/s";
				}
			}

			return string.Empty;
		}
	}
}
