/*
 * Backs the used-software page; its one command opens the URL string passed as its parameter
 * through Xamarin.Forms Device.OpenUri, and construction logs the page view to App Center.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Core.ViewModels;
using Xamarin.Forms;

namespace PubgCompanion.Core.ViewModels
{
    public class UsedSoftwareViewModel : MvxViewModel
    {
        public MvxCommand<string> OpenUrlCommand { get; }

        public UsedSoftwareViewModel()
        {
            this.OpenUrlCommand = new MvxCommand<string>(url => Device.OpenUri(new Uri(url)));

            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string> { { "viewModel", this.GetType().Name } });
        }
    }
}
