/*
 * Represents a store product with a fixed identifier and price and a purchase flag that notifies
 * bindings. Its localized name and description are looked up by resource keys built from the
 * shortened identifier.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PubgCompanion.Core.Model.Data
{
  public class PurchaseableProduct : RessourceBaseModel, INotifyPropertyChanged
  {
    private bool purchased;

    public string Identifier { get; }
    /// <summary>
    /// The store prefix is removed, e.g. "com.zalvavex.pubgcompanion.pro" gives "pro".
    /// </summary>
    public string ShortIdentifier => Identifier.Replace("com.zalvavex.pubgcompanion.", string.Empty);
    /// <summary>
    /// With ShortIdentifier "pro" the key is PURCHASE_PRO_NAME. A key missing from the resources
    /// yields null.
    /// </summary>
    public string Name => GetResourceText($"PURCHASE_{ShortIdentifier.ToUpper()}_NAME");
    public string Description => GetResourceText($"PURCHASE_{ShortIdentifier.ToUpper()}_DESCRIPTION");
    public string Price { get; }

    public bool Purchased
    {
      get => this.purchased;
      set
      {
        if (this.purchased == value)
          return;

        // NotPurchased is computed from this field, so both names are raised on every actual
        // change.
        this.purchased = value;
        this.OnPropertyChanged(nameof(this.NotPurchased));
        this.OnPropertyChanged(nameof(this.Purchased));
      }
    }

    public bool NotPurchased => !this.Purchased;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Identifier and price are fixed once constructed; only Purchased can change afterwards.
    /// </summary>
    public PurchaseableProduct(string identifier, string price)
    {
      this.Identifier = identifier;
      this.Price = price;
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
