// Stand-in for Microsoft.AppCenter.Crashes: the app only names the service type in AppCenter.Start.
namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
