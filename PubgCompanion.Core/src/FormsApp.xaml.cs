/*
 * Xamarin.Forms application class built on MvvmCross, whose constructor loads its paired XAML
 * markup.
 */
using MvvmCross;
using MvvmCross.Forms.Platform;
using MvvmCross.Forms.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core
{
	public partial class FormsApp : MvxFormsApplication
	{
		public FormsApp()
		{
			// Builds the resources and elements declared in the XAML file.
			InitializeComponent();
		}
	}
}
