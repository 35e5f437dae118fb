/*
 * Holds weapons of one category and takes its label from the first weapon's Category.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace PubgCompanion.Core.Model.Data
{
  public class WeaponGroup : ObservableCollection<Weapon>
  {
    public string Category => this.FirstOrDefault()?.Category;
    public string ShortCategory
    {
      get
      {
        if (String.IsNullOrEmpty(this.Category))
          return "?";

        // Reduces the category to its A–Z capitals, keeping three at most: "Light Machine Gun"
        // gives "LMG". An empty group gives "?".
        var roman = Regex.Replace(this.Category, "[^A-Z]+", String.Empty);

        return roman.Length > 3 ? roman.Substring(0, 3) : roman;
      }
    }
  }
}
