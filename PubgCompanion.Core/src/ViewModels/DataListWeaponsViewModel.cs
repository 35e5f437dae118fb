/*
 * Shows weapons grouped by category and lets the user pick up to two of them to compare. The two
 * most recent picks are held in a pair of fields, newest first. Each pick or un-pick clears every
 * weapon's selection and comparison link, then marks the remembered pair again and links them to
 * each other. It finishes by running the search command so the list redraws with the new flags.
 */
namespace PubgCompanion.Core.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.AppCenter.Analytics;
    using MvvmCross.Core.ViewModels;
    using PubgCompanion.Core.Model.Data;
    using PubgCompanion.Core.Repositories;

    public class DataListWeaponsViewModel : GroupingSearchableRepositoryDataViewModel<
        WeaponGroup,
        Weapon>
    {
        /// <summary>
        /// Most recent pick; _penultimate is the one before it, and both are null until weapons are
        /// picked.
        /// </summary>
        private Weapon _last;
        private Weapon _penultimate;

        public DataListWeaponsViewModel(IWeaponDatabaseRepository databaseRepository)
            : base(databaseRepository)
        {
            this.SelectWeaponCommand = new MvxCommand<Weapon>(this.OnSelectWeaponCommandExecute);
        }

        public MvxCommand<Weapon> SelectWeaponCommand { get; }

        /// <summary>
        /// GroupBy keeps categories in the order they first appear in the data, so each category
        /// yields one WeaponGroup in that order.
        /// </summary>
        protected override IEnumerable<WeaponGroup> GroupData(IEnumerable<Weapon> data)
        {
            foreach (var group in data.GroupBy(d => d.Category))
            {
                var collection = new WeaponGroup();
                foreach (var item in group)
                {
                    collection.Add(item);
                }

                yield return collection;
            }
        }

        /// <summary>
        /// Every group gets the same constant, so groups carry no distinct order key.
        /// </summary>
        protected override object OrderGroupData(WeaponGroup group) => 1;

        /// <summary>
        /// Trace: pick A, then B gives penultimate A and last B, compared. Picking C drops A and
        /// leaves B and C. Picking B again removes it and promotes A to last.
        /// </summary>
        private void OnSelectWeaponCommandExecute(Weapon weapon)
        {
            bool isDeselection = false;

            // Un-picking the newest weapon promotes the older one, so the remaining pick stays in
            // _last.
            if (this._last != null && weapon.ID == this._last.ID)
            {
                this._last.IsSelected = false;
                this._last = this._penultimate;
                this._penultimate = null;

                isDeselection = true;
            }

            if (this._penultimate != null && weapon.ID == this._penultimate.ID)
            {
                this._penultimate.IsSelected = false;
                this._penultimate = null;

                isDeselection = true;
            }

            // Flags are cleared on every weapon first, so a weapon that fell out of the pair loses
            // its highlight and link.
            foreach (var d in this.AllData)
            {
                d.IsSelected = false;
                d.CompareTo = null;
            }

            // A repeat tap only removes; the tapped weapon is not picked again.
            if (!isDeselection)
            {
                this._penultimate = this._last;
                this._last = weapon;
            }

            if (this._last != null)
            {
                this._last.IsSelected = true;
            }

            // A comparison exists only when both picks are set, and then _last is also non-null,
            // so the cross links are safe to make.
            if (this._penultimate != null)
            {
                this._penultimate.IsSelected = true;

                this._penultimate.CompareTo = this._last;
                this._last.CompareTo = this._penultimate;

                Analytics.TrackEvent("Compare weapons", new Dictionary<string, string>
                {
                    { "last", this._last.EnglishName },
                    { "penultimate", this._penultimate.EnglishName },
                });
            }

            // Reruns the search so the list redraws with the updated selection and comparison
            // flags.
            this.SearchCommand.Execute();
        }
    }
}
