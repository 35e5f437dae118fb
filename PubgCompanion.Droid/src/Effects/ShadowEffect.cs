/*
 * Applies a text shadow to a native Android TextView. It reads radius, offsets and color from the
 * shared Core ShadowEffect attached to the same element.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.Widget;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("ZalvaVex")]
[assembly: ExportEffect(typeof(PubgCompanion.Droid.Effects.ShadowEffect),nameof(PubgCompanion.Droid.Effects.ShadowEffect))]

namespace PubgCompanion.Droid.Effects
{
	public class ShadowEffect : PlatformEffect
	{
		protected override void OnAttached()
		{
			try
			{
				// If Control is not a TextView, label is null and SetShadowLayer throws; the catch
				// below only logs it.
				var label = Control as TextView;

				// Only the first matching Core ShadowEffect on the element is used.
				var shadowEffect = (PubgCompanion.Core.Effects.ShadowEffect)Element.Effects.FirstOrDefault(e => e is PubgCompanion.Core.Effects.ShadowEffect);

				if (shadowEffect != null)
				{
					label.SetShadowLayer(shadowEffect.Radius, shadowEffect.DistanceX, shadowEffect.DistanceY, shadowEffect.Color.ToAndroid());
				}
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Cannot set property on attached control. Error: {0}", ex.Message);
			}
		}

		/// <summary>
		/// Nothing is undone on detach, so the shadow stays on the control.
		/// </summary>
		protected override void OnDetached()
		{
		}
	}
}
