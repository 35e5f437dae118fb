/*
 * Holds vehicles of one category, labelled from the first vehicle's category.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace PubgCompanion.Core.Model.Data
{
  public class VehicleGroup : ObservableCollection<Vehicle>
  {
    public string Category => this.FirstOrDefault()?.Category;
    public string ShortCategory
    {
      get
      {
        if (String.IsNullOrEmpty(this.Category))
          return "?";

        // Leaves only A–Z capitals, at most three: "Amphibious Vehicle" gives "AV". An empty group
        // yields "?".
        var roman = Regex.Replace(this.Category, "[^A-Z]+", String.Empty);

        return roman.Length > 3 ? roman.Substring(0, 3) : roman;
      }
    }
  }
}
