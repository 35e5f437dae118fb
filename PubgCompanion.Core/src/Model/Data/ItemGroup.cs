/*
 * Holds items of one category, labelled from the first item's category.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace PubgCompanion.Core.Model.Data
{
  public class ItemGroup : ObservableCollection<Item>
  {
    public string Category => this.FirstOrDefault()?.Category;
    public string ShortCategory
    {
      get
      {
        if (String.IsNullOrEmpty(this.Category))
          return "?";

        // Keeps at most three A–Z capitals: "Health Items" gives "HI". An empty group gives "?",
        // but a category without capitals gives an empty string.
        var roman = Regex.Replace(this.Category, "[^A-Z]+", String.Empty);

        return roman.Length > 3 ? roman.Substring(0, 3) : roman;
      }
    }
  }
}
