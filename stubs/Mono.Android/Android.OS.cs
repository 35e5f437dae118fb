// Stand-in for Android's Android.OS (main looper, bundle, build version, storage folders): only the members the app and the host call.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
	/// <summary>
	/// The main thread's message queue. The host calls PrepareMainLooper on its own thread and then
	/// runs what is posted through RunPending; awaits on that thread resume through the queue.
	/// </summary>
	public sealed class Looper
	{
		private readonly Thread _thread = Thread.CurrentThread;
		private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();

		public static Looper MainLooper { get; private set; }

		public bool IsCurrentThread => Thread.CurrentThread == _thread;

		/// <summary>
		/// Makes the calling thread the main one, with a new empty queue.
		/// </summary>
		public static void PrepareMainLooper()
		{
			MainLooper = new Looper();
			SynchronizationContext.SetSynchronizationContext(new MainThreadContext(MainLooper));
		}

		/// <summary>
		/// Thread-safe: queues the action to run on the main thread.
		/// </summary>
		public void Post(Action action) => _queue.Enqueue(action);

		/// <summary>
		/// Runs the actions queued when it is called (later ones wait for the next call) on the calling
		/// thread; an exception stops it there, as it would crash the app on Android.
		/// </summary>
		public bool RunPending()
		{
			var count = _queue.Count;
			for (var i = 0; i < count && _queue.TryDequeue(out var action); i++)
				action();
			return count > 0;
		}

		private sealed class MainThreadContext : SynchronizationContext
		{
			private readonly Looper _looper;

			public MainThreadContext(Looper looper) => _looper = looper;

			public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

			/// <summary>
			/// Runs the callback on the main thread and waits until it has run there.
			/// </summary>
			public override void Send(SendOrPostCallback d, object state)
			{
				if (_looper.IsCurrentThread)
				{
					d(state);
					return;
				}
				using (var done = new ManualResetEventSlim())
				{
					_looper.Post(() =>
					{
						try
						{
							d(state);
						}
						finally
						{
							done.Set();
						}
					});
					done.Wait();
				}
			}

			public override SynchronizationContext CreateCopy() => this;
		}
	}

	public class Bundle
	{
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// An Android 9 phone (API 28).
			/// </summary>
			public static BuildVersionCodes SdkInt => (BuildVersionCodes)28;
		}
	}

	public enum BuildVersionCodes
	{
		Kitkat = 19,
		M = 23
	}

	public static class Environment
	{
		public static readonly string DirectoryDownloads = "Download";

		/// <summary>
		/// The public folder of the given kind inside the app's data folder (the personal folder, asked
		/// for on every call).
		/// </summary>
		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			return new Java.IO.File(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), type));
		}
	}
}
