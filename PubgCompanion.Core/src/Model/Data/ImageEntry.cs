/*
 * Maps a row of the images table that stores an image's name, pixel dimensions and raw bytes.
 */
using SQLite;

namespace PubgCompanion.Core.Model.Data
{
  [Table("images")]
  public class ImageEntry : BaseModel
  {
    [Column("name")]
    public string Name { get; set; }

    [Column("width")]
    public int Width { get; set; }

    [Column("height")]
    public int Height { get; set; }

    /// <summary>
    /// Stored as a blob column; its format is not interpreted here.
    /// </summary>
    [Column("data")]
    public byte[] Data { get; set; }
    }
}
