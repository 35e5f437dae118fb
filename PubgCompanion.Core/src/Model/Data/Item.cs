/*
 * Maps an items table row whose name, category and description columns hold resource keys resolved
 * to localized text on read. Capacity and cast time are plain numbers, and the two Has flags
 * expose them to bindings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System.Linq;

namespace PubgCompanion.Core.Model.Data
{
  [Table("items")]
  public class Item : RessourceBaseModel, ISearchable
  {
    private string _name;
    private string _category;
    private string _description;

    [Column("name")]
    public string Name
    {
      // Falls back to the stored key when no resource entry exists, and Category does the same.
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
      // A key with no resource entry reads as null here, because there is no fallback.
      get => GetResourceText(_description);
      set => _description = value;
    }

    [Column("image")]
    public string Image { get; set; }

    [Column("capacity")]
    public int Capacity { get; set; }

    [Column("cast_time")]
    public int CastTime { get; set; }

    /// <summary>
    /// Both HasCapacity and HasCastTime treat zero or negative values as absent. Ignore and
    /// JsonIgnore keep them out of the table and out of DoesMatch.
    /// </summary>
    [Ignore, JsonIgnore]
    public bool HasCapacity => this.Capacity > 0;

    [Ignore, JsonIgnore]
    public bool HasCastTime => this.CastTime > 0;

    /// <summary>
    /// Case-insensitive match over the serialized property values, including numbers such as
    /// capacity and cast time. An empty filter matches all.
    /// </summary>
    public bool DoesMatch(string filter)
    {
      return string.IsNullOrEmpty(filter) || JObject.FromObject(this).PropertyValues().Any(v => v.ToString(Formatting.None).ToLower().Contains(filter.ToLower()));
    }
  }
}
