/*
 * Lets an item report whether it matches a given text filter.
 */
namespace PubgCompanion.Core.Model.Data
{
    public interface ISearchable
    {
        bool DoesMatch(string filter);
    }
}
