// Stand-in for MvvmCross 5 on Android: the splash screen that runs the app's Setup, the Forms setup base and the Forms activity base; only the members the app calls.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Forms.Droid.Platform;
using MvvmCross.Forms.Presenters;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Xamarin.Forms.Platform.Android;

namespace MvvmCross.Droid.Views
{
	/// <summary>
	/// The first activity: on create it runs the app's Setup (the class named Setup in the
	/// activity's assembly, made with the application context) once per process, then
	/// TriggerFirstNavigate.
	/// </summary>
	public abstract class MvxSplashScreenActivity : Activity
	{
		protected MvxSplashScreenActivity(int resourceId)
		{
		}

		/// <summary>
		/// For the host: the next splash screen runs Setup again.
		/// </summary>
		public static new void Reset() => MvxFormsAndroidSetup.Instance = null;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			if (MvxFormsAndroidSetup.Instance == null)
			{
				var setupType = GetType().Assembly.GetTypes().Single(t => t.Name == "Setup");
				try
				{
					((MvxFormsAndroidSetup)Activator.CreateInstance(setupType, ApplicationContext)).Initialize();
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
			TriggerFirstNavigate();
		}

		/// <summary>
		/// Starts the app start that the MvvmCross application registered.
		/// </summary>
		protected virtual void TriggerFirstNavigate() => Mvx.Resolve<IMvxAppStart>().Start();
	}
}

namespace MvvmCross.Forms.Droid.Platform
{
	/// <summary>
	/// The app's setup for Forms on Android.
	/// </summary>
	public abstract class MvxFormsAndroidSetup
	{
		internal static MvxFormsAndroidSetup Instance;

		protected MvxFormsAndroidSetup(Context applicationContext)
		{
		}

		public Xamarin.Forms.Application FormsApplication { get; private set; }

		protected abstract MvxApplication CreateApp();

		protected abstract Xamarin.Forms.Application CreateFormsApplication();

		protected abstract IMvxTrace CreateDebugTrace();

		/// <summary>
		/// Runs before the plugins and the app: the place to register platform services.
		/// </summary>
		protected virtual void InitializeFirstChance()
		{
		}

		/// <summary>
		/// Runs last, when the app and the Forms application are ready.
		/// </summary>
		protected virtual void InitializeLastChance()
		{
		}

		/// <summary>
		/// Registers the trace and the navigation service, runs the first chance, the plugin bootstraps
		/// of the setup's assembly and the app's Initialize, then makes the Forms application (which
		/// becomes Application.Current) and the Forms presenter that places pages into it, then the last
		/// chance.
		/// </summary>
		internal void Initialize()
		{
			Instance = this;
			Mvx.RegisterSingleton(CreateDebugTrace());
			Mvx.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
			InitializeFirstChance();
			foreach (var bootstrap in GetType().Assembly.GetTypes().Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters))
				((IMvxBootstrapAction)Activator.CreateInstance(bootstrap)).Run();
			CreateApp().Initialize();
			FormsApplication = CreateFormsApplication();
			Mvx.RegisterSingleton<IMvxViewPresenter>(new MvxFormsPagePresenter(FormsApplication));
			InitializeLastChance();
		}
	}
}

namespace MvvmCross.Forms.Droid.Views
{
	/// <summary>
	/// The activity that shows the Forms application of the Setup.
	/// </summary>
	public class MvxFormsAppCompatActivity : FormsAppCompatActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			LoadApplication(MvxFormsAndroidSetup.Instance.FormsApplication);
		}
	}
}
