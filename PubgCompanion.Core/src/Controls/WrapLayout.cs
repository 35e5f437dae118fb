using System;
using Xamarin.Forms;

namespace PubgCompanion.Core.Controls
{
	/// <summary>
	/// Places its children one after the other in the given orientation and starts a new row (or
	/// column) when the next child does not fit in the space left.
	/// </summary>
	public class WrapLayout : Layout<View>
	{
		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(
			nameof(Orientation),
			typeof(StackOrientation),
			typeof(WrapLayout),
			StackOrientation.Horizontal,
			propertyChanged: (bindable, oldValue, newValue) => ((WrapLayout)bindable).InvalidateLayout()
		);

		public StackOrientation Orientation
		{
			get => (StackOrientation)GetValue(OrientationProperty);
			set => SetValue(OrientationProperty, value);
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var size = Arrange(0, 0, widthConstraint, heightConstraint, false);
			return new SizeRequest(size);
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			Arrange(x, y, width, height, true);
		}

		/// <summary>
		/// Horizontal: children fill rows from left to right. Vertical: they fill columns from top
		/// to bottom. Returns the size the children take.
		/// </summary>
		private Size Arrange(double x, double y, double width, double height, bool layout)
		{
			var horizontal = Orientation == StackOrientation.Horizontal;
			var limit = horizontal ? width : height;
			double along = 0, across = 0, line = 0, extent = 0;

			foreach (var child in Children)
			{
				if (!child.IsVisible)
					continue;

				var request = child.Measure(width, height, MeasureFlags.IncludeMargins).Request;
				var length = horizontal ? request.Width : request.Height;
				var thickness = horizontal ? request.Height : request.Width;

				if (along > 0 && along + length > limit)
				{
					across += line;
					along = line = 0;
				}

				if (layout)
				{
					var bounds = horizontal
						? new Rectangle(x + along, y + across, length, thickness)
						: new Rectangle(x + across, y + along, double.IsInfinity(width) ? thickness : Math.Max(thickness, width - across), length);
					LayoutChildIntoBoundingRegion(child, bounds);
				}

				along += length;
				line = Math.Max(line, thickness);
				extent = Math.Max(extent, along);
			}

			across += line;
			return horizontal ? new Size(extent, across) : new Size(across, extent);
		}
	}
}
