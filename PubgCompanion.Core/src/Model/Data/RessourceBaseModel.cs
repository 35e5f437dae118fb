/*
 * Turns stored resource keys into display text from the app resources, using the current UI
 * culture or an explicit one.
 */
using System;
using System.Globalization;
using System.Linq;
using PubgCompanion.Core.Resources;

namespace PubgCompanion.Core.Model.Data
{
  public abstract class RessourceBaseModel : BaseModel
  {
    protected string GetResourceText(string identifier)
    {
      try
      {
        // A key list such as "A;B" becomes "text of A, text of B". Empty segments are dropped, and
        // missing entries join as empty text.
        if (identifier.Contains(";"))
          return string.Join(", ", identifier.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries)
            .Select(AppResources.ResourceManager.GetString));

        return AppResources.ResourceManager.GetString(identifier);
      }
      catch
      {
        // Any exception returns the key as given; a null key throws on Contains, so null in gives
        // null out.
        return identifier;
      }
    }

    protected string GetResourceText(string identifier, CultureInfo culture)
    {
      try
      {
        if (identifier.Contains(";"))
          return string.Join(", ", identifier.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(s => AppResources.ResourceManager.GetString(s, culture)));

        return AppResources.ResourceManager.GetString(identifier, culture);
      }
      catch
      {
        return identifier;
      }
    }
  }
}
