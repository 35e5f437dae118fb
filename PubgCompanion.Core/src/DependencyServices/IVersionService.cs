namespace PubgCompanion.Core.DependencyServices
{
    /// <summary>
    /// Platform-specific app and device details that the shared code cannot read itself.
    /// </summary>
    public interface IVersionService
    {
        /// <summary>
        /// Gets the version information of the executing assembly.
        /// </summary>
        /// <returns></returns>
        string GetAppVersion();

        /// <summary>
        /// Gets the extension configuration of the executing assembly.
        /// </summary>
        /// <returns></returns>
        string GetAppExtension();

        /// <summary>
        /// Gets the unique identifier of the device.
        /// </summary>
        /// <returns></returns>
        string GetIdentifier();

        /// <summary>
        /// Launches the developer site URL.
        /// </summary>
        void LaunchDeveloperSiteUrl();
    }
}
