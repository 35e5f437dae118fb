/*
 * Holds equipment of one category and derives its labels from the first element.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace PubgCompanion.Core.Model.Data
{
  public class EquipmentGroup : ObservableCollection<Equipment>
  {
    public string Category => this.FirstOrDefault()?.Category;
    public string ShortCategory
    {
      get
      {
        if (String.IsNullOrEmpty(this.Category))
          return "?";

        // Strips everything but A–Z and caps the result at three letters: "Level Three Vest Gear"
        // gives "LTV". An empty group gives "?".
        var roman = Regex.Replace(this.Category, "[^A-Z]+", String.Empty);

        return roman.Length > 3 ? roman.Substring(0, 3) : roman;
      }
    }
  }
}
