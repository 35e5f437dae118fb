/*
 * Sets the padding of the cell's Layout to a base padding plus the device's left and right
 * safe-area margins. It recomputes when Layout or LayoutPadding changes, when the device service
 * reports new margins, and when the cell appears.
 */
using PubgCompanion.Core.Services;
using Xamarin.Forms;

namespace PubgCompanion.Core.Controls
{
	public class SafeAreaViewCell : ViewCell
	{
		public static readonly BindableProperty LayoutProperty = BindableProperty.Create(nameof(Layout),
			typeof(Layout),
			typeof(SafeAreaViewCell), propertyChanged: UpdateCellPaddings);

		public static readonly BindableProperty LayoutPaddingProperty = BindableProperty.Create(nameof(LayoutPadding),
			typeof(Thickness),
			typeof(SafeAreaViewCell), default(Thickness), propertyChanged: UpdateCellPaddings);

		private readonly IDeviceInfoService _deviceInfoService;

		public Layout Layout
		{
			get => (Layout)GetValue(LayoutProperty);
			set
			{
				if (Equals(Layout, value))
					return;

				SetValue(LayoutProperty, value);
				OnPropertyChanged();
			}
		}

		public Thickness LayoutPadding
		{
			get => (Thickness)GetValue(LayoutPaddingProperty);
			set
			{
				if (Equals(LayoutPadding, value))
					return;

				SetValue(LayoutPaddingProperty, value);
				OnPropertyChanged();
			}
		}

		public SafeAreaViewCell()
		{
			// Resolved from the MvvmCross container at construction, so IDeviceInfoService must
			// already be registered when a cell is created.
			_deviceInfoService = MvvmCross.Platform.Mvx.Resolve<IDeviceInfoService>();

			_deviceInfoService.DeviceMarginsChanged += (c, d) =>
			{
				UpdateCellPaddings();
			};

			Appearing += (c, d) =>
			{
				UpdateCellPaddings();
			};
		}

		static void UpdateCellPaddings(BindableObject bindable, object oldvalue, object newvalue)
		{
			if (bindable is SafeAreaViewCell cell)
			{
				cell.UpdateCellPaddings();
			}
		}

		void UpdateCellPaddings()
		{
			if (Layout == null)
				return;

			var paddings = new Thickness(0);

			// An explicit padding of all zeros equals the default, so it also falls back to the
			// platform padding below.
			if (LayoutPadding != default(Thickness))
			{
				paddings = LayoutPadding;
			}
			else
			{
				switch (Device.RuntimePlatform)
				{
					case Device.iOS:
						paddings = new Thickness(15, 0);
						break;
					case Device.Android:
						paddings = new Thickness(17, 0, 5, 0);
						break;
					case Device.UWP:
						paddings = new Thickness(0, 0, 5, 0);
						break;
					default:
						break;
				}
			}

			// Only the horizontal margins are added. For example, on Android with a left margin of
			// 44 the left padding becomes 17 + 44 = 61, while top and bottom stay at 0.
			var safeArea = _deviceInfoService.GetDeviceMargins();

			paddings.Left += safeArea.Left;
			paddings.Right += safeArea.Right;

			Layout.Padding = paddings;
		}
	}
}
