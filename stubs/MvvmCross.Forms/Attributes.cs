// Stand-in for MvvmCross 5's Forms presentation attributes: where the presenter places a page.
using System;

namespace MvvmCross.Forms.Views.Attributes
{
    public enum MasterDetailPosition { Master, Detail }

    public enum TabbedPosition { Tab }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxMasterDetailPagePresentationAttribute : Attribute
    {
        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position) { Position = position; }

        public MasterDetailPosition Position { get; set; }
        // Detail only: wrap the page in a NavigationPage.
        public bool WrapInNavigationPage { get; set; }
        // Detail only: replace the detail instead of pushing onto its NavigationPage.
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxTabbedPagePresentationAttribute : Attribute
    {
        public MvxTabbedPagePresentationAttribute() { }
        public MvxTabbedPagePresentationAttribute(TabbedPosition position) { TabbedPosition = position; }

        public TabbedPosition TabbedPosition { get; set; }
        public bool WrapInNavigationPage { get; set; }
    }
}
