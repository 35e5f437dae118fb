/*
 * Maps a vehicles table row whose name, category and description columns hold resource keys shown
 * as localized text. Top speed and seat count are plain numbers, and the object can be filtered by
 * search text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System.Linq;

namespace PubgCompanion.Core.Model.Data
{
  [Table("vehicles")]
  public class Vehicle : RessourceBaseModel, ISearchable
  {
    private string _name;
    private string _category;
    private string _description;

    [Column("name")]
    public string Name
    {
      // Falls back to the stored key when the resources have no entry, and Category does the same.
      get => GetResourceText(_name) ?? _name;
      set => _name = value;
    }

    [Column("category")]
    public string Category
    {
      get => GetResourceText(_category) ?? _category;
      set => _category = value;
    }

    [Column("description")]
    public string Description
    {
      // No fallback: a missing resource entry reads as null.
      get => GetResourceText(_description);
      set => _description = value;
    }

    [Column("image")]
    public string Image { get; set; }

    [Column("top_speed")]
    public int TopSpeed { get; set; }

    [Column("seats")]
    public int Seats { get; set; }

    /// <summary>
    /// Zero or negative speeds count as unknown. Ignore and JsonIgnore keep this flag out of the
    /// table and out of search.
    /// </summary>
    [Ignore, JsonIgnore]
    public bool HasTopSpeed => this.TopSpeed > 0;

    public bool DoesMatch(string filter)
    {
      // Matches against compact JSON values, so seats 4 is searched as "4".
      return string.IsNullOrEmpty(filter) || JObject.FromObject(this).PropertyValues().Any(v => v.ToString(Formatting.None).ToLower().Contains(filter.ToLower()));
    }
  }
}
