/*
 * Base for searchable models carrying a done flag. IsDone notifies bound views when it changes,
 * and DoesMatch understands two keywords before falling back to text search over property values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Linq;

namespace PubgCompanion.Core.Model.Data
{
  public abstract class ProgressBaseModel : RessourceBaseModel, INotifyPropertyChanged, ISearchable
  {
    private bool isDone;

    public bool IsDone
    {
      get => this.isDone;
      set
      {
        // Returning early on an equal value means listeners fire only on a real change.
        if (this.isDone == value)
          return;

        this.isDone = value;
        this.OnPropertyChanged(nameof(this.IsDone));
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public virtual bool DoesMatch(string filter)
    {
      // The keywords are compared trimmed and lowercased, so " !Done " selects done entries and
      // "!undone" selects the rest.
      if (!String.IsNullOrEmpty(filter) && filter.ToLower().Trim() == "!undone")
        return !this.IsDone;

      if (!String.IsNullOrEmpty(filter) && filter.ToLower().Trim() == "!done")
        return this.IsDone;

      // All other filters do a substring search over the serialized property values, which include
      // IsDone.
      return String.IsNullOrEmpty(filter) || JObject.FromObject(this).PropertyValues().Any(v => v.ToString(Formatting.None).ToLower().Contains(filter.ToLower()));
    }

    public virtual void OnPropertyChanged(string propertyName)
    {
      // Reading the event into a local first means a handler removed between the check and the
      // call cannot cause a null invocation.
      PropertyChangedEventHandler copy = this.PropertyChanged;

      if (copy != null)
        copy(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
