// Stand-in for Plugin.CurrentActivity: the current activity is the one passed to Init; only the members the app calls.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
	public static class CrossCurrentActivity
	{
		public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
	}

	public class CurrentActivityImplementation
	{
		public Activity Activity { get; set; }

		public void Init(Activity activity, Bundle bundle) => Activity = activity;
	}
}
