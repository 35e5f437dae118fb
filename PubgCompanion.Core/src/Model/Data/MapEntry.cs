/*
 * Maps a map_entries row: the map, type and identifier, a position with radius, and a name and
 * description stored as resource keys. These keys resolve for the UI culture or explicitly in
 * en-US.
 */
using System;
using System.Globalization;
using SQLite;

namespace PubgCompanion.Core.Model.Data
{
  [Table("map_entries")]
  public class MapEntry : RessourceBaseModel
  {
    private string _name;
    private string _description;

    [Column("map")]
    public string Map { get; set; }

    [Column("type")]
    public string Type { get; set; }

    [Column("identifier")]
    public string Identifier { get; set; }

    [Column("name")]
    public string Name
    {
      // Falls back to Identifier, not the stored key, when the name has no resource entry or is
      // null.
      get => GetResourceText(_name) ?? this.Identifier;
      set => _name = value;
    }

    [Column("description")]
    public string Description
    {
      get => GetResourceText(_description);
      set => _description = value;
    }

    [Column("image")]
    public string Image { get; set; }

    [Column("latitude")]
    public double Latitude { get; set; }

    [Column("longitude")]
    public double Longitude { get; set; }

    [Column("radius")]
    public double Radius { get; set; }

    /// <summary>
    /// Resolves the stored keys in en-US whatever the UI language, building a new CultureInfo on
    /// each read.
    /// </summary>
    public string EnglishName => GetResourceText(this._name, new CultureInfo("en-US"));
    public string EnglishDescription => GetResourceText(this._description, new CultureInfo("en-US"));
  }
}
