// Stand-in for Plugin.Settings.Abstractions.ISettings: only the two calls this app makes.
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        void AddOrUpdateValue<T>(string key, T value);
    }
}
