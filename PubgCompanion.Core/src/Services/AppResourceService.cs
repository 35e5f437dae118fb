/*
 * Returns the resource string for a name, or a visible KEY NOT FOUND marker when no entry exists.
 */
namespace PubgCompanion.Core.Services
{
    using PubgCompanion.Core.Resources;

    public class AppResourceService : IAppResourceService
    {
        public string GetString(string name)
        {
            return AppResources.ResourceManager.GetString(name) ?? $"KEY NOT FOUND: {name}";
        }
    }
}
