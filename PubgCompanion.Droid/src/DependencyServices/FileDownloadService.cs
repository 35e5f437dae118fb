/*
 * Downloads a database file through Android's DownloadManager and copies it to a caller-given path
 * once it validates. StartDownload checks the storage permission, clears the temp file and
 * enqueues the request. It then hands the download id's query to StartUpdateTask, which polls the
 * download on a background task. On success the poller calls CopyDownloadedDatabaseToLocalFile.
 * Progress and the final outcome reach callers only through the two events, while IsRunning and
 * StartTimestamp carry the polling state.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using PubgCompanion.Core.DependencyServices;
using Xamarin.Forms;
using Android.Net;
using Android.Content;
using Android.App;
using Android.OS;
using Android.Database;
using Android;
using Android.Content.PM;
using Plugin.CurrentActivity;
using SQLite;
using MvvmCross.Platform;

[assembly: Dependency(typeof(PubgCompanion.Droid.DependencyServices.FileDownloadService))]
namespace PubgCompanion.Droid.DependencyServices
{
    public class FileDownloadService : IFileDownloadService
    {

        /// <summary>
        /// Public Downloads folder name, used both for the DownloadManager destination and for the
        /// path the poller later copies from, so the two point at the same file.
        /// </summary>
        internal static readonly string Directory = Android.OS.Environment.DirectoryDownloads;

        /// <summary>
        /// Every download lands under this single name, which StartDownload clears before
        /// enqueueing.
        /// </summary>
        internal static readonly string TempFileName = "BreathCompanion-Temp.bin";

        /// <summary>
        /// Resolved once at type initialization from the current activity, so an activity must
        /// exist when this class is first touched.
        /// </summary>
        internal static readonly string DownloadTitle = CrossCurrentActivity.Current.Activity.Resources.GetText(Resource.String.download_title);


        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        public event DownloadFinishedEventHandler DownloadFinished;


        /// <summary>
        /// Set true by the polling task and back to false once it reports a finish; the loop runs
        /// only while it is true.
        /// </summary>
        public bool IsRunning { get; private set; }

        public DateTime StartTimestamp { get; private set; }



        /// <summary>
        /// Returns false without enqueueing when the permission is missing, so the caller must call
        /// again after the user grants it. Otherwise it returns true at once, and the result
        /// arrives later through DownloadFinished; file is the final target path.
        /// </summary>
        public bool StartDownload(string url, string file)
        {
            if (!HaveStoragePermission())
            {
                return false;
            }

            // Built from the same Directory and TempFileName passed to
            // SetDestinationInExternalPublicDir below.
            var tempFilePath = System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Directory).Path, TempFileName);

            // Clears a temp file left by an earlier run before the new download writes to the same
            // path.
            if (System.IO.File.Exists(tempFilePath))
            {
                System.IO.File.Delete(tempFilePath);
            }

            var request = new DownloadManager.Request(Android.Net.Uri.Parse(url));
            request.SetDescription(CrossCurrentActivity.Current.Activity.Resources.GetText(Resource.String.download_description));
            request.SetTitle(DownloadTitle);
            request.AllowScanningByMediaScanner();
            // No system notification is shown, so progress is visible only through
            // DownloadProgressChanged.
            request.SetNotificationVisibility(DownloadVisibility.Hidden);
            request.SetDestinationInExternalPublicDir(Directory, TempFileName);

            // Get download service and enqueue file
            var manager = (DownloadManager)Forms.Context.GetSystemService(Context.DownloadService);
            var downloadId = manager.Enqueue(request);

            var query = new DownloadManager.Query();
            // Filtering by the enqueued id makes each poll see only this download's row.
            query.SetFilterById(downloadId);

            // Polling runs on a background task, so this method returns before the download ends.
            StartUpdateTask(tempFilePath, file, manager, query);

            return true;
        }


        /// <summary>
        /// Sets StartTimestamp and then polls every 250 ms until success, failure or timeout. Both
        /// events are raised on a thread-pool thread, so UI handlers must marshal back themselves.
        /// </summary>
        internal void StartUpdateTask(string sourceFileName, string file, DownloadManager downloadManager, DownloadManager.Query query)
        {
            StartTimestamp = DateTime.Now;

            // Listen for download completion
            Task.Run(async () =>
            {
                IsRunning = true;

                while (IsRunning)
                {
                    // Get task
                    var cursor = downloadManager.InvokeQuery(query);
                    cursor.MoveToFirst();

                    // DownloadManager reports -1 here until the server's length is known.
                    var totalSize = cursor.GetLong(cursor.GetColumnIndex(DownloadManager.ColumnTotalSize));

                    // For example, if the size is still unknown 31 seconds after start,
                    // DownloadFinished reports a timeout. The rest of this pass still runs, and
                    // the loop then ends.
                    if (totalSize <= 0 && (DateTime.Now - StartTimestamp).TotalSeconds > 30)
                    {
                        IsRunning = false;
                        DownloadFinished?.Invoke(this, false, "Timeout: Cannot reserve a slot in queue for download. Please try again.");
                    }

                    // Update status and give back percentage
                    DownloadStatus status = (DownloadStatus)cursor.GetInt(cursor.GetColumnIndex(DownloadManager.ColumnStatus));

                    if (DownloadProgressChanged != null)
                    {
                        var downloadedSize = cursor.GetLong(cursor.GetColumnIndex(DownloadManager.ColumnBytesDownloadedSoFar));
                        // The percentage is 100 / total × downloaded, so 2,000,000 of 8,000,000
                        // bytes gives 25.
                        DownloadProgressChanged.Invoke(this, (100d / totalSize) * downloadedSize, downloadedSize, totalSize);
                    }

                    switch (status)
                    {

                        case DownloadStatus.Successful:
                            try
                            {
                                // Runs on the polling thread, including the copy's sleeps; a null
                                // or empty error means success.
                                var error = CopyDownloadedDatabaseToLocalFile(sourceFileName, file);
                                IsRunning = false;
                                DownloadFinished?.Invoke(this, string.IsNullOrEmpty(error), error);
                            }
                            catch (Exception e)
                            {
                                IsRunning = false;
                                DownloadFinished?.Invoke(this, false, e.Message);
                            }
                           
                            break;
                        case DownloadStatus.Failed:
                            IsRunning = false;
                            // The reason column's value, read as text, becomes the failure
                            // message.
                            DownloadFinished?.Invoke(this, false, cursor.GetString(cursor.GetColumnIndex(DownloadManager.ColumnReason)));
                            break;
                            
                    }

                    // Each pass opens its own cursor, so it is closed before the next.
                    cursor.Close();
                    // Sets the polling interval between queries.
                    await Task.Delay(250);
                }
                
            });
            
        }



        /// <summary>
        /// Copies the finished download to target and checks it opens as SQLite with a "metadata"
        /// table. With tries = 3 the do/while runs up to four attempts (tries 3, 2, 1, 0). It
        /// returns null on success or the message from the last failed attempt.
        /// </summary>
        internal static string CopyDownloadedDatabaseToLocalFile(string source, string target, int tries = 3)
        {
            string result;
            do
            {
                try
                {
                    // The pause shrinks per attempt: 295, 195, 95, then 5 ms for tries 3 to 0.
                    System.Threading.Thread.Sleep(Math.Abs(5 - tries * 100));
                    result = null;

                    System.IO.File.Copy(source, target, true);
                    System.Threading.Thread.Sleep(Math.Abs(5 - tries * 100));

                    using (var conn = new SQLiteConnection(target, true))
                    {
                        // GetTableInfo lists the columns of "metadata"; an empty list means the
                        // table is absent, so the file is rejected and deleted.
                        var testResult = conn.GetTableInfo("metadata");
                        if (testResult.Count < 1)
                        {
                            conn.Close();
                            result = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Resources.GetText(Resource.String.download_validation_failed);
                            System.IO.File.Delete(target);
                            // continue jumps to the loop condition, so a failed validation uses up
                            // one attempt.
                            continue;
                        }
                    }
                    // The source is removed only after validation passes, leaving it in place for
                    // the next attempt otherwise.
                    System.IO.File.Delete(source);
                }
                catch (SQLiteException e)
                {
                    result = e.Message;
                    System.IO.File.Delete(target);
                    continue;
                }
                catch (Exception e)
                {
                    result = e.Message;
                    System.IO.File.Delete(target);
                    continue;
                }
                // Reached only when copy and validation both succeeded, with result still null.
                break;
            } while (tries-- > 0);

            return result;
        }


        /// <summary>
        /// Android 6.0 (API 23) and later grant storage at run time; earlier versions grant it at
        /// install, hence the plain true below.
        /// </summary>
        public bool HaveStoragePermission()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (Android.App.Application.Context.CheckSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                {
                    return true;
                }
                else
                {
                    // Opens the system dialog with request code 1 and returns false, since the
                    // user's answer arrives later.
                    CrossCurrentActivity.Current.Activity.RequestPermissions(new string[] { Manifest.Permission.WriteExternalStorage }, 1);
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
    }
}
