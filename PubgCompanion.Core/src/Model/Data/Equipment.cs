/*
 * Maps an equipment table row whose name, category and description columns store resource keys,
 * which the getters translate for the current UI culture. It can also be matched against search
 * text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System.Linq;

namespace PubgCompanion.Core.Model.Data
{
  [Table("equipment")]
  public class Equipment : RessourceBaseModel, ISearchable
  {
    private string _name;
    private string _category;
    private string _description;

    [Column("name")]
    public string Name
    {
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
      // No fallback here: a key missing from the resources reads as null.
      get => GetResourceText(_description);
      set => _description = value;
    }

    [Column("image")]
    public string Image { get; set; }

    [Column("capacity")]
    public int Capacity { get; set; }

    public bool DoesMatch(string filter)
    {
      // Searches each property value's compact JSON form, so Capacity is matched by its digits.
      return string.IsNullOrEmpty(filter) || JObject.FromObject(this).PropertyValues().Any(v => v.ToString(Formatting.None).ToLower().Contains(filter.ToLower()));
    }
  }
}
