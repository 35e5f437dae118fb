// Stand-in for Android's DownloadManager with its cursor and Android.Net.Uri: really downloads over HTTP; only the members the app calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Database;

namespace Android.App
{
	/// <summary>
	/// Downloads each enqueued request in the background with HttpClient into its destination and
	/// reports status, sizes and reason through the cursor of a query, with Android's column names
	/// and values.
	/// </summary>
	public class DownloadManager
	{
		public const string ColumnStatus = "status";
		public const string ColumnReason = "reason";
		public const string ColumnBytesDownloadedSoFar = "bytes_so_far";
		public const string ColumnTotalSize = "total_size";

		/// <summary>
		/// Android's reason for a failure that is not an HTTP status: ERROR_HTTP_DATA_ERROR.
		/// </summary>
		private const int ErrorHttpData = 1004;

		internal static readonly DownloadManager Instance = new DownloadManager();

		private static readonly HttpClient Http = new HttpClient();

		private readonly ConcurrentDictionary<long, Download> _downloads = new ConcurrentDictionary<long, Download>();

		private long _lastId;

		public long Enqueue(Request request)
		{
			var id = Interlocked.Increment(ref _lastId);
			var download = _downloads[id] = new Download();
			Task.Run(() => download.Run(request.Url, request.Destination));
			return id;
		}

		public ICursor InvokeQuery(Query query)
		{
			var ids = query.Ids ?? _downloads.Keys.ToArray();
			return new Cursor(ids.Where(_downloads.ContainsKey).Select(id => _downloads[id].Row(id)).ToList());
		}

		public class Request
		{
			internal readonly string Url;
			internal string Destination;

			public Request(Android.Net.Uri uri) => Url = uri.ToString();

			/// <summary>
			/// Title and description label the notification, which the app hides.
			/// </summary>
			public void SetDescription(string description)
			{
			}

			public void SetTitle(string title)
			{
			}

			public void AllowScanningByMediaScanner()
			{
			}

			public void SetNotificationVisibility(DownloadVisibility visibility)
			{
			}

			public void SetDestinationInExternalPublicDir(string dirType, string subPath)
			{
				Destination = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(dirType).Path, subPath);
			}
		}

		public class Query
		{
			internal long[] Ids;

			public void SetFilterById(params long[] ids) => Ids = ids;
		}

		private sealed class Download
		{
			private DownloadStatus _status = DownloadStatus.Pending;
			private long _reason, _bytes, _total = -1;

			public long[] Row(long id)
			{
				lock (this)
					return new[] { id, (long)_status, _reason, _bytes, _total };
			}

			/// <summary>
			/// Writes straight into the destination; a failed download leaves no file, its reason being
			/// the HTTP status or ERROR_HTTP_DATA_ERROR.
			/// </summary>
			public async Task Run(string url, string destination)
			{
				try
				{
					using (var response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
					{
						if (!response.IsSuccessStatusCode)
						{
							Finish(DownloadStatus.Failed, (int)response.StatusCode);
							return;
						}
						lock (this)
						{
							_status = DownloadStatus.Running;
							_total = response.Content.Headers.ContentLength ?? -1;
						}
						Directory.CreateDirectory(Path.GetDirectoryName(destination));
						using (var input = await response.Content.ReadAsStreamAsync())
						using (var output = File.Create(destination))
						{
							var buffer = new byte[81920];
							int read;
							while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
							{
								await output.WriteAsync(buffer, 0, read);
								lock (this)
									_bytes += read;
							}
						}
					}
					lock (this)
						_total = _bytes;
					Finish(DownloadStatus.Successful, 0);
				}
				catch (Exception)
				{
					if (File.Exists(destination))
						File.Delete(destination);
					Finish(DownloadStatus.Failed, ErrorHttpData);
				}
			}

			private void Finish(DownloadStatus status, long reason)
			{
				lock (this)
				{
					_status = status;
					_reason = reason;
				}
			}
		}

		private sealed class Cursor : ICursor
		{
			private static readonly string[] Columns = { "_id", ColumnStatus, ColumnReason, ColumnBytesDownloadedSoFar, ColumnTotalSize };

			private readonly List<long[]> _rows;
			private int _position = -1;

			public Cursor(List<long[]> rows) => _rows = rows;

			public bool MoveToFirst()
			{
				_position = 0;
				return _rows.Count > 0;
			}

			public int GetColumnIndex(string columnName) => Array.IndexOf(Columns, columnName);

			public int GetInt(int columnIndex) => (int)_rows[_position][columnIndex];

			public long GetLong(int columnIndex) => _rows[_position][columnIndex];

			public string GetString(int columnIndex) => _rows[_position][columnIndex].ToString();

			/// <summary>
			/// Releases the rows; a closed cursor can't be read.
			/// </summary>
			public void Close() => _rows.Clear();
		}
	}

	public enum DownloadStatus
	{
		Pending = 1,
		Running = 2,
		Successful = 8,
		Failed = 16
	}

	public enum DownloadVisibility
	{
		Hidden = 2
	}
}

namespace Android.Database
{
	public interface ICursor
	{
		bool MoveToFirst();
		int GetColumnIndex(string columnName);
		int GetInt(int columnIndex);
		long GetLong(int columnIndex);
		string GetString(int columnIndex);
		void Close();
	}
}

namespace Android.Net
{
	public sealed class Uri
	{
		private readonly string _text;

		private Uri(string text) => _text = text;

		public static Uri Parse(string uriString) => new Uri(uriString);

		public override string ToString() => _text;
	}
}
