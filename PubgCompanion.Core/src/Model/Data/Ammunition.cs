/*
 * Maps an ammunition table row whose name and compatibility columns hold resource keys, read back
 * as localized text, and supports filtering by search text.
 */
using Newtonsoft.Json;
using SQLite;

namespace PubgCompanion.Core.Model.Data
{
  [Table("ammunition")]
  public class Ammunition : RessourceBaseModel, ISearchable
  {
    private string _name;
    private string _compatibility;

    [Column("name")]
    public string Name
    {
      get => GetResourceText(_name) ?? _name;
      set => _name = value;
    }

    [Column("compatibility")]
    public string Compatibility
    {
      get => GetResourceText(_compatibility);
      set => _compatibility = value;
    }

    [Column("image")]
    public string Image { get; set; }

    public bool DoesMatch(string filter)
    {
      // Searches the whole JSON text, keys included, built from the localized getter values; an
      // empty filter matches.
      return string.IsNullOrEmpty(filter) || JsonConvert.SerializeObject(this).ToLower().Contains(filter.ToLower());
    }
  }
}
