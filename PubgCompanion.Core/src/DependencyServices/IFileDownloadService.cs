using System;
using System.Net;

namespace PubgCompanion.Core.DependencyServices
{
    /// <summary>
    /// Selects which local SQLite file a database service call works on.
    /// </summary>
    public enum Database
    {
        /// <summary>
        /// Application data database
        /// </summary>
        App,

        /// <summary>
        /// Game data database
        /// </summary>
        Data,

        /// <summary>
        /// Map data database
        /// </summary>
        Map
    }

    /// <summary>
    /// success is false when errorMessage is set.
    /// </summary>
    public delegate void DownloadFinishedEventHandler(object sender, bool success, string errorMessage = null);       //EventArgs are useless because of Android bindings (pre Java 1.9)

    /// <summary>
    /// progress is taken together with the byte counts bytesReceived and totalBytes.
    /// </summary>
    public delegate void DownloadProgressChangedEventHandler(object sender, double progress, long bytesReceived, long totalBytes);       //EventArgs are useless because of Android bindings (pre Java 1.9)

    /// <summary>
    /// Platform-side downloader; raises progress events and then one finished event for each
    /// download it starts.
    /// </summary>
    public interface IFileDownloadService
    {
        event DownloadProgressChangedEventHandler DownloadProgressChanged;
        event DownloadFinishedEventHandler DownloadFinished;

        bool IsRunning { get; }

        DateTime StartTimestamp { get; }

        /// <summary>
        /// Returns whether the download was started, for example false while IsRunning is true.
        /// </summary>
        bool StartDownload(string url, string file);        //Has to be string here because System.Uri is iOS Binded
    }
}
