/*
 * Gives every stored model an auto-incremented integer key that JSON serialization skips.
 */
using Newtonsoft.Json;
using SQLite;

namespace PubgCompanion.Core.Model.Data
{
  public abstract class BaseModel
  {
    [JsonIgnore, PrimaryKey, AutoIncrement, Column("id")]
    public int ID { get; set; }
  }
}
