/*
 * Tests of ItemsWrap, which makes one child per item from ItemTemplate. One test lays the wrap out
 * and checks where each child lands in both orientations. The other checks that the children
 * follow a move in an ObservableCollection. Reflection sets IsPlatformEnabled so that Forms will
 * measure the views without a platform.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using PubgCompanion.Core.Controls;
using Xamarin.Forms;
using Xunit;

namespace PubgCompanion.Tests
{
	public class WrapLayoutTests : AppTests
	{
		/// <summary>Forms measures and places only views that a platform has taken up.</summary>
		static void TakeUp(VisualElement element) =>
			typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(element, true);

		[Theory]
		[InlineData(StackOrientation.Horizontal, 250, 100, new double[] { 0, 0, 100, 0, 0, 40 })]
		[InlineData(StackOrientation.Vertical, 250, 100, new double[] { 0, 0, 0, 40, 100, 0 })]
		public void ItemsWrapPlacesItemsInLinesThatWrap(StackOrientation orientation, double width, double height, double[] places)
		{
			Start();
			var wrap = new ItemsWrap
			{
				Orientation = orientation,
				ItemTemplate = new DataTemplate(() => new BoxView { WidthRequest = 100, HeightRequest = 40 }),
				ItemsSource = new[] { 1, 2, 3 },
			};
			TakeUp(wrap);
			foreach (var child in wrap.Children)
				TakeUp(child);
			// Gives the wrap a page as its parent before Layout.
			new ContentPage { Content = wrap };
			wrap.Layout(new Rectangle(0, 0, width, height));

			Assert.Equal(places, wrap.Children.SelectMany(c => new[] { c.X, c.Y }).ToArray());
		}

		[Fact]
		public void ItemsWrapShowsTheItemsAlreadyInAnObservableCollectionAndFollowsAMove()
		{
			Start();
			var items = new ObservableCollection<string> { "a", "b", "c" };
			var wrap = new ItemsWrap { ItemTemplate = new DataTemplate(() => new Label()), ItemsSource = items };
			// Moving "a" from index 0 to 2 must reorder the children to b, c, a. Each child's
			// BindingContext is its item.
			items.Move(0, 2);
			Assert.Equal(new[] { "b", "c", "a" }, wrap.Children.Select(c => c.BindingContext).ToArray());
		}
	}
}
