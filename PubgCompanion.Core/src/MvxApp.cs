/*
 * Startup wiring for the app, run once through Initialize. It registers settings and platform
 * services in the MvvmCross container and attaches a push handler that can change settings
 * remotely. It then starts App Center, sets the culture for resource strings and registers the
 * start object. The language step resolves ILocalizeService and IAppSettings, so it has to run
 * after the registrations above it.
 */
using System;

using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Core.ViewModels;

using Xamarin.Forms;

using Acr.UserDialogs;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Push;

using Plugin.InAppBilling.Abstractions;

using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Resources;
using MvvmCross.Plugins.Json;
using System.Globalization;
using PubgCompanion.Core.Services;
using MvvmCross.Platform.Platform;

namespace PubgCompanion.Core {
	public class MvxApp : MvxApplication {
		public override void Initialize() {
            // Register abstract classes
            Mvx.RegisterType<IAppSettings, AppSettings>();

            // The summary holds the title, the message and then one line per custom-data entry,
            // written as "key : value".
            Push.PushNotificationReceived += (sender, e) => {            
                // Add the notification message and title to the message
                var summary = $"Push notification received:" +
                                    $"\n\tNotification title: {e.Title}" +
                                    $"\n\tMessage: {e.Message}";

                // If there is custom data associated with the notification,
                // append the entries
                if (e.CustomData != null) {
                    summary += "\n\tCustom data:\n";
                    foreach (var key in e.CustomData.Keys) {
                        summary += $"\t\t{key} : {e.CustomData[key]}\n";
                    }

                    // A settings change needs all of these: action equal to "UpdateSettings", plus
                    // key, type and value. For example, {action: UpdateSettings, key: K, type:
                    // int, value: "5"} calls SetIntegerValue(K, 5).
                    if (e.CustomData.ContainsKey("action") && e.CustomData["action"] == "UpdateSettings" && e.CustomData.ContainsKey("key") && e.CustomData.ContainsKey("type") && e.CustomData.ContainsKey("value")) {
                        string key = e.CustomData["key"];
                        // Update settings
                        AppSettings appSettings = (AppSettings) Mvx.Resolve<IAppSettings>();

                        // A type other than string, int or bool is ignored. Convert.ToInt32 and
                        // Convert.ToBoolean throw FormatException on text they cannot parse;
                        // ToBoolean accepts "true" or "false" in any case.
                        switch (e.CustomData["type"]) {
                            case "string":
                                appSettings.SetStringValue(key, e.CustomData["value"]);
                                break;
                            case "int":
                                appSettings.SetIntegerValue(key, Convert.ToInt32(e.CustomData["value"]));
                                break;
                            case "bool":
                                appSettings.SetBooleanValue (key, Convert.ToBoolean (e.CustomData ["value"]));
                                break;
                        }
                    }
                }
            };

			// Starts App Center with the Analytics, Crashes and Push services. The push handler
			// above is attached before this call.
			AppCenter.Start("ios=<ios-app-secret>;android=<android-app-secret>", typeof(Analytics), typeof(Crashes), typeof(Push));

			// Enable ListView
			DLToolkit.Forms.Controls.FlowListView.Init();

			// Register global references
			Mvx.RegisterSingleton(DependencyService.Get<IInAppBillingVerifyPurchase>());

			// Platform implementations come from the Xamarin.Forms DependencyService and are
			// registered as singletons, so view models receive them through constructor injection.
			Mvx.RegisterSingleton(DependencyService.Get<IFileDownloadService>());
			Mvx.RegisterSingleton(DependencyService.Get<ISQLiteService>());
			Mvx.RegisterSingleton(DependencyService.Get<IVersionService>());

			// Each creatable class whose name ends in "Repository" or "Service" is registered
			// under the interfaces it implements. It is created on first resolve.
			CreatableTypes().EndingWith("Repository").AsInterfaces().RegisterAsLazySingleton();
			CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton();

			Mvx.RegisterType<IMvxJsonConverter, MvxJsonConverter>();
			Mvx.RegisterSingleton(() => UserDialogs.Instance);

			// Set language
			var localize = Mvx.Resolve<ILocalizeService>();

			// A saved language is applied only on iOS and Android. If it is null or empty, the
			// current locale stays. An unknown culture name makes the CultureInfo constructor
			// throw CultureNotFoundException.
			if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android) {
				var lang = Mvx.Resolve<IAppSettings>().SelectedLanguage;

				if (!string.IsNullOrEmpty(lang)) {
					var ci = new CultureInfo(lang);
					localize.SetLocale(ci);
				}
			}

			// Resource strings follow the culture the localize service now reports, which is
			// either the saved language or the existing locale.
			AppResources.Culture = localize.GetCurrentCultureInfo();

			// Register app start
			Mvx.ConstructAndRegisterSingleton<IMvxAppStart, AppStart>();
			RegisterAppStart(Mvx.Resolve<IMvxAppStart>());
		}
    }

    /// <summary>
    /// Each Trace overload writes nothing, so any trace output sent here is dropped.
    /// </summary>
    public class DebugTrace : IMvxTrace
    {
        public void Trace(MvvmCross.Platform.Platform.MvxTraceLevel level, string tag, Func<string> message)
        {
        }

        public void Trace(MvvmCross.Platform.Platform.MvxTraceLevel level, string tag, string message)
        {
        }

        public void Trace(MvvmCross.Platform.Platform.MvxTraceLevel level, string tag, string message, params object[] args) 
        {
            try
            {
            }
            catch (FormatException)
            {
                Trace(MvxTraceLevel.Error, tag, "Exception during trace of {0} {1}", level, message);
            }
        }
    }
}
