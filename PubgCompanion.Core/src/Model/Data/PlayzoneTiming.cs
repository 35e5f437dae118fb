/*
 * Maps a playzone_timings row with a localized title and description and a duration in seconds.
 * The row is ordered by its Order column when sorted.
 */
using System;
using SQLite;

namespace PubgCompanion.Core.Model.Data
{
  [Table("playzone_timings")]
  public class PlayzoneTiming : RessourceBaseModel, IComparable<PlayzoneTiming>, IComparable
  {
    private string _title;
    private string _description;

    /// <summary>
    /// Sole sort key for both CompareTo overloads.
    /// </summary>
    [Column("order")]
    public int Order { get; set; }

    [Column("title")]
    public string Title
    {
      get => GetResourceText(_title) ?? _title;
      set => _title = value;
    }

    [Column("description")]
    public string Description
    {
      get => GetResourceText(_description) ?? _description;
      set => _description = value;
    }

    [Column("time_in_seconds")]
    public double TimeInSeconds { get; set; }

    public int CompareTo(PlayzoneTiming other)
    {
      return this.Order.CompareTo(other.Order);
    }

    public int CompareTo(object obj)
    {
      if (obj is PlayzoneTiming t)
        return this.Order.CompareTo(t.Order);

      // Other objects are ordered by an ordinal comparison of ToString text. A null obj counts as
      // smaller, so the result is positive.
      return string.Compare(this.ToString(), obj?.ToString(), StringComparison.Ordinal);
    }
  }
}
