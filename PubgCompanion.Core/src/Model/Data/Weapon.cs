/*
 * A weapon row stored in the SQLite "weapons" table that also serves as a bindable view model. The
 * Name, Category and Firemodes getters pass the stored text through GetResourceText and fall back
 * to the raw value when that returns null. Assigning CompareTo a second weapon fills the
 * Difference and PercentageDifference properties, which compare each numeric stat with that
 * weapon. Each setter raises notifications for every derived property that reads it. DoesMatch
 * serves text search by testing the filter against the weapon's JSON form.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace PubgCompanion.Core.Model.Data
{
    [Table("weapons")]
    public class Weapon : RessourceBaseModel, ISearchable, INotifyPropertyChanged
    {
        #region Properties

        [Column("name")]
        public string Name
        {
            get
            {
                // Returns GetResourceText's result for the stored name, or the stored name itself
                // when that result is null.
                return GetResourceText(_name) ?? _name;
            }
            set
            {
                // A value differing only in letter case is treated as unchanged and raises no
                // events.
                if (string.Equals(_name, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                _name = value;

                // EnglishName is computed from the same _name, so it is notified together with
                // Name.
                OnPropertyChanged(nameof(EnglishName));
                OnPropertyChanged(nameof(Name));
            }
        }

        [Column("category")]
        public string Category
        {
            get
            {
                return GetResourceText(_category) ?? _category;
            }
            set
            {
                if (string.Equals(_category, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        [Column("firemodes")]
        public string Firemodes
        {
            get
            {
                // This follows the same lookup-then-raw fallback as Name and Category.
                return GetResourceText(_firemodes) ?? _firemodes;
            }
            set
            {
                if (string.Equals(_firemodes, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                _firemodes = value;
                OnPropertyChanged(nameof(Firemodes));
            }
        }

        [Column("description")]
        public string Description
        {
            get
            {
                // Unlike Name, Category and Firemodes, there is no fallback here: a null from
                // GetResourceText yields null even when a raw description is stored.
                return GetResourceText(_description);
            }
            set
            {
                if (string.Equals(_description, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        [Column("image")]
        public string Image
        {
            get
            {
                // The image name is returned as stored, with no resource lookup.
                return _image;
            }
            set
            {
                if (string.Equals(_image, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                _image = value;
                OnPropertyChanged(nameof(Image));
            }
        }

        [Column("damage")]
        public int Damage
        {
            get
            {
                return _damage;
            }
            set
            {
                if (_damage == value)
                {
                    return;
                }

                _damage = value;
                // HasDamage and both damage comparisons read Damage, so each is notified. A change
                // on the compared weapon notifies only that weapon, not this one.
                OnPropertyChanged(nameof(HasDamage));
                OnPropertyChanged(nameof(DamagePercentageDifference));
                OnPropertyChanged(nameof(DamageDifference));
                OnPropertyChanged(nameof(Damage));
            }
        }

        [JsonIgnore]
        [Ignore]
        public bool HasDamage
        {
            get
            {
                // Zero or negative damage counts as having no damage value.
                return Damage > 0;
            }
        }

        [JsonIgnore]
        [Ignore]
        public float DamagePercentageDifference
        {
            get
            {
                // Without a partner weapon, both comparison values report 0.
                if (CompareTo == null)
                {
                    return 0;
                }

                // The result is the percentage change relative to the partner. For example, 48
                // against 40 gives 48/40·100 − 100 = 20, and 36 against 40 gives −10. Because this
                // is float division, a partner value of 0 yields positive infinity, or NaN when
                // both are 0, rather than an exception.
                return ((float)Damage / CompareTo.Damage) * 100 - 100;
            }
        }

        [JsonIgnore]
        [Ignore]
        public int DamageDifference
        {
            get
            {
                if (CompareTo == null)
                {
                    return 0;
                }

                // This is the absolute gap, for example 48 − 40 = 8.
                return Damage - CompareTo.Damage;
            }
        }

        [Column("range")]
        public int Range
        {
            get
            {
                return _range;
            }
            set
            {
                if (_range == value)
                {
                    return;
                }

                _range = value;
                // Range follows the same pattern as Damage: it notifies its flag, both comparison
                // values and itself.
                OnPropertyChanged(nameof(HasRange));
                OnPropertyChanged(nameof(RangePercentageDifference));
                OnPropertyChanged(nameof(RangeDifference));
                OnPropertyChanged(nameof(Range));
            }
        }

        [JsonIgnore]
        [Ignore]
        public bool HasRange
        {
            get
            {
                return Range > 0;
            }
        }

        [JsonIgnore]
        [Ignore]
        public float RangePercentageDifference
        {
            get
            {
                if (CompareTo == null)
                {
                    return 0;
                }

                // For example, 600 against 400 gives 600/400·100 − 100 = 50.
                return ((float)Range / CompareTo.Range) * 100 - 100;
            }
        }

        [JsonIgnore]
        [Ignore]
        public int RangeDifference
        {
            get
            {
                if (CompareTo == null)
                {
                    return 0;
                }

                return Range - CompareTo.Range;
            }
        }

        [Column("ammo_type")]
        public string AmmoType
        {
            get
            {
                return _ammoType;
            }
            set
            {
                if (string.Equals(_ammoType, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                _ammoType = value;
                // AmmoType has no comparison values, so only the flag and the property itself are
                // notified.
                OnPropertyChanged(nameof(HasAmmoType));
                OnPropertyChanged(nameof(AmmoType));
            }
        }

        [JsonIgnore]
        [Ignore]
        public bool HasAmmoType
        {
            get
            {
                // Null or empty means no ammo type; a whitespace-only value still counts as
                // present.
                return !string.IsNullOrEmpty(AmmoType);
            }
        }

        [Column("capacity")]
        public int Capacity
        {
            get
            {
                return _capacity;
            }
            set
            {
                if (_capacity == value)
                {
                    return;
                }

                _capacity = value;
                // Capacity follows the same notification pattern as Damage and Range.
                OnPropertyChanged(nameof(HasCapacity));
                OnPropertyChanged(nameof(CapacityPercentageDifference));
                OnPropertyChanged(nameof(CapacityDifference));
                OnPropertyChanged(nameof(Capacity));
            }
        }

        [JsonIgnore]
        [Ignore]
        public bool HasCapacity
        {
            get
            {
                return Capacity > 0;
            }
        }

        [JsonIgnore]
        [Ignore]
        public float CapacityPercentageDifference
        {
            get
            {
                if (CompareTo == null)
                {
                    return 0;
                }

                // For example, 120 against 100 gives 20. A partner capacity of 0 produces infinity
                // or NaN, as with damage.
                return ((float)Capacity / CompareTo.Capacity) * 100 - 100;
            }
        }

        [JsonIgnore]
        [Ignore]
        public int CapacityDifference
        {
            get
            {
                if (CompareTo == null)
                {
                    return 0;
                }

                return Capacity - CompareTo.Capacity;
            }
        }

        [Column("magazine_size")]
        public int MagazineSize
        {
            get
            {
                return _magazineSize;
            }
            set
            {
                if (_magazineSize == value)
                {
                    return;
                }

                _magazineSize = value;
                // MagazineSize follows the same notification pattern as the other numeric stats.
                OnPropertyChanged(nameof(HasMagazineSize));
                OnPropertyChanged(nameof(MagazineSizePercentageDifference));
                OnPropertyChanged(nameof(MagazineSizeDifference));
                OnPropertyChanged(nameof(MagazineSize));
            }
        }

        [JsonIgnore]
        [Ignore]
        public bool HasMagazineSize
        {
            get
            {
                return MagazineSize > 0;
            }
        }

        [JsonIgnore]
        [Ignore]
        public float MagazineSizePercentageDifference
        {
            get
            {
                if (CompareTo == null)
                {
                    return 0;
                }

                // For example, 30 against 20 gives 30/20·100 − 100 = 50.
                return ((float)MagazineSize / CompareTo.MagazineSize) * 100 - 100;
            }
        }

        [JsonIgnore]
        [Ignore]
        public int MagazineSizeDifference
        {
            get
            {
                if (CompareTo == null)
                {
                    return 0;
                }

                return MagazineSize - CompareTo.MagazineSize;
            }
        }

        [Column("ex_magazine_size")]
        public int ExMagazineSize
        {
            get
            {
                return _exMagazineSize;
            }
            set
            {
                if (_exMagazineSize == value)
                {
                    return;
                }

                _exMagazineSize = value;
                // The extended magazine size keeps its own flag and comparison values, separate
                // from MagazineSize.
                OnPropertyChanged(nameof(HasExMagazineSize));
                OnPropertyChanged(nameof(ExMagazineSizePercentageDifference));
                OnPropertyChanged(nameof(ExMagazineSizeDifference));
                OnPropertyChanged(nameof(ExMagazineSize));
            }
        }

        [JsonIgnore]
        [Ignore]
        public bool HasExMagazineSize
        {
            get
            {
                return ExMagazineSize > 0;
            }
        }

        [JsonIgnore]
        [Ignore]
        public float ExMagazineSizePercentageDifference
        {
            get
            {
                if (CompareTo == null)
                {
                    return 0;
                }

                // For example, 40 against 30 gives about 33.33, since the float result is not
                // rounded here.
                return ((float)ExMagazineSize / CompareTo.ExMagazineSize) * 100 - 100;
            }
        }

        [JsonIgnore]
        [Ignore]
        public int ExMagazineSizeDifference
        {
            get
            {
                if (CompareTo == null)
                {
                    return 0;
                }

                return ExMagazineSize - CompareTo.ExMagazineSize;
            }
        }

        [Column("attachment_slots")]
        public int AttachmentSlots
        {
            get
            {
                return _attachmentSlots;
            }
            set
            {
                if (_attachmentSlots == value)
                {
                    return;
                }

                _attachmentSlots = value;
                // AttachmentSlots follows the same notification pattern as the other numeric
                // stats.
                OnPropertyChanged(nameof(HasAttachmentSlots));
                OnPropertyChanged(nameof(AttachmentSlotsPercentageDifference));
                OnPropertyChanged(nameof(AttachmentSlotsDifference));
                OnPropertyChanged(nameof(AttachmentSlots));
            }
        }

        [JsonIgnore]
        [Ignore]
        public bool HasAttachmentSlots
        {
            get
            {
                return AttachmentSlots > 0;
            }
        }
        
        [JsonIgnore]
        [Ignore]
        public float AttachmentSlotsPercentageDifference
        {
            get
            {
                if (CompareTo == null)
                {
                    return 0;
                }

                // For example, 4 against 5 gives 4/5·100 − 100 = −20.
                return ((float)AttachmentSlots / CompareTo.AttachmentSlots) * 100 - 100;
            }
        }

        [JsonIgnore]
        [Ignore]
        public int AttachmentSlotsDifference
        {
            get
            {
                if (CompareTo == null)
                {
                    return 0;
                }

                // This is the plain slot count gap, for example 4 − 5 = −1.
                return AttachmentSlots - CompareTo.AttachmentSlots;
            }
        }

        [JsonIgnore]
        [Ignore]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                // After its own notification, an event with an empty property name follows.
                // INotifyPropertyChanged listeners treat that as "all properties changed", so
                // bound views refresh every value of this weapon.
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }

        [JsonIgnore]
        [Ignore]
        public Weapon CompareTo
        {
            get
            {
                return _compareTo;
            }
            set
            {
                // Assigning the partner already set does nothing, so no notifications are raised.
                if (Equals(_compareTo, value))
                {
                    return;
                }

                _compareTo = value;
                // Every comparison value and ShouldCompare read the partner, so each is notified
                // by name. The closing empty-name event then asks listeners to refresh everything.
                OnPropertyChanged(nameof(DamagePercentageDifference));
                OnPropertyChanged(nameof(DamageDifference));
                OnPropertyChanged(nameof(RangePercentageDifference));
                OnPropertyChanged(nameof(RangeDifference));
                OnPropertyChanged(nameof(CapacityPercentageDifference));
                OnPropertyChanged(nameof(CapacityDifference));
                OnPropertyChanged(nameof(MagazineSizePercentageDifference));
                OnPropertyChanged(nameof(MagazineSizeDifference));
                OnPropertyChanged(nameof(ExMagazineSizePercentageDifference));
                OnPropertyChanged(nameof(ExMagazineSizeDifference));
                OnPropertyChanged(nameof(AttachmentSlotsPercentageDifference));
                OnPropertyChanged(nameof(AttachmentSlotsDifference));
                OnPropertyChanged(nameof(ShouldCompare));
                OnPropertyChanged(nameof(CompareTo));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }

        [JsonIgnore]
        [Ignore]
        public bool ShouldCompare
        {
            get
            {
                // This is true whenever any partner is set, regardless of that partner's values.
                return CompareTo != null;
            }
        }

        [Ignore]
        public string EnglishName
        {
            get
            {
                // This always resolves against en-US, independent of the current culture, and has
                // no raw-name fallback. It carries SQLite's Ignore but not JsonIgnore, so it
                // appears in the JSON form and DoesMatch searches it.
                return GetResourceText(_name, new System.Globalization.CultureInfo("en-US"));
            }
        }

        #endregion

        #region PropertyChanged

        /// <summary>
        /// This event is declared here and raised by OnPropertyChanged, and directly for the
        /// empty-name refreshes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Functions

        /// <summary>
        /// Matches when the filter occurs in a property value of the JSON form, compared
        /// case-insensitively through lower-casing. Properties marked JsonIgnore, including
        /// CompareTo, are left out, which also avoids serializing the partner weapon. A null or
        /// empty filter matches everything.
        /// </summary>
        public bool DoesMatch(string filter)
        {
            // JObject.FromObject reads the getters, so the search sees resource-resolved names and
            // numeric stats as text. For example, the filter "5" matches a damage of 45 or a
            // capacity of 5. String tokens keep their JSON quotes, which does not affect plain
            // substring matches.
            return string.IsNullOrEmpty(filter) || JObject.FromObject(this).PropertyValues().Any(v => v.ToString(Formatting.None).ToLower().Contains(filter.ToLower()));
        }

        #endregion

        #region Variables

        private bool _isSelected;
        /// <summary>
        /// This holds the partner weapon for the comparison properties; null means no comparison is
        /// shown.
        /// </summary>
        private Weapon _compareTo;

        /// <summary>
        /// These backing fields hold the raw stored values, while the text getters above may return
        /// resource-resolved text instead.
        /// </summary>
        private string _name;
        private string _category;
        private string _firemodes;
        private string _description;
        private string _image;
        private int _damage;
        private int _range;
        private string _ammoType;
        private int _capacity;
        private int _magazineSize;
        private int _exMagazineSize;
        private int _attachmentSlots;

        #endregion

        #region Methods

        /// <summary>
        /// Every setter above routes its notifications through this method, so an override affects
        /// all of them, except the empty-name refreshes, which raise the event directly.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
