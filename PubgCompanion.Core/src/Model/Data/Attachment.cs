/*
 * Maps an attachments table row whose name, category, description and compatibility columns store
 * resource keys, which the getters turn into localized text. It can also be matched against a
 * search filter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System.Linq;

namespace PubgCompanion.Core.Model.Data
{
  [Table("attachments")]
  public class Attachment : RessourceBaseModel, ISearchable
  {
    private string _name;
    private string _category;
    private string _description;
    private string _compatibility;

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
      // Unlike name and category, this has no fallback: a key without a resource entry reads as
      // null, and the same holds for Compatibility.
      get => GetResourceText(_description);
      set => _description = value;
    }

    [Column("compatibility")]
    public string Compatibility
    {
      get => GetResourceText(_compatibility);
      set => _compatibility = value;
    }

    /// <summary>
    /// False when the compatibility key has no resource entry. Ignore and JsonIgnore keep this flag
    /// out of the table and out of DoesMatch's values.
    /// </summary>
    [Ignore, JsonIgnore]
    public bool HasCompatibility => !string.IsNullOrEmpty(this.Compatibility);

    [Column("image")]
    public string Image { get; set; }

    [Column("capacity")]
    public int Capacity { get; set; }

    public bool DoesMatch(string filter)
    {
      // Each value is tested in its compact JSON form, so strings keep their quotes and Capacity
      // 30 is searched as "30".
      return string.IsNullOrEmpty(filter) || JObject.FromObject(this).PropertyValues().Any(v => v.ToString(Formatting.None).ToLower().Contains(filter.ToLower()));
    }
  }
}
