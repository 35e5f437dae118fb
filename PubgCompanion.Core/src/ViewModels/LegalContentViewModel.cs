/*
 * Shows one legal text whose title and content arrive as the navigation parameter, and logs which
 * text was opened.
 */
using Microsoft.AppCenter.Analytics;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;

namespace PubgCompanion.Core.ViewModels
{
    public class LegalContentViewModel : MvxViewModel<string[]>
    {
        #region Properties

        private string _title;
        public string Title
        {
            get { return _title; }
            private set
            {
                if (string.Equals(_title, value))
                    return;

                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        private string _content;
        public string Content
        {
            get { return _content; }
            private set
            {
                if (string.Equals(_content, value))
                    return;

                _content = value;
                RaisePropertyChanged(nameof(Content));
            }
        }

        #endregion Properties

        /// <summary>
        /// The parameter must hold at least two items, the title first and the content second;
        /// fewer makes the index throw. The analytics entry joins the type name and the title, such
        /// as LegalContentViewModel-&gt;Terms.
        /// </summary>
        public override void Prepare(string[] parameter)
        {
            Title = parameter[0];
            Content = parameter[1];

            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string>
            {
                { "viewModel", $"{GetType().Name}->{Title}" }
            });
        }
    }
}
