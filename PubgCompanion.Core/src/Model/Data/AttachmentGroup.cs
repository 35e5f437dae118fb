/*
 * Holds attachments of one category and labels the group from the first member's category.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace PubgCompanion.Core.Model.Data
{
  public class AttachmentGroup : ObservableCollection<Attachment>
  {
    public string Category => this.FirstOrDefault()?.Category;
    public string ShortCategory
    {
      get
      {
        if (String.IsNullOrEmpty(this.Category))
          return "?";

        // Keeps only the letters A–Z, at most three of them: "Muzzle Brake" gives "MB". A category
        // with no capitals yields an empty string, not "?".
        var roman = Regex.Replace(this.Category, "[^A-Z]+", String.Empty);

        return roman.Length > 3 ? roman.Substring(0, 3) : roman;
      }
    }
  }
}
