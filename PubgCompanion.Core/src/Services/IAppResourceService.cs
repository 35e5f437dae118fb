/*
 * Looks up a string resource by its name.
 */
namespace PubgCompanion.Core.Services
{
    public interface IAppResourceService
    {
        string GetString(string name);
    }
}
