/*
 * A routing effect that points at the platform shadow effect registered under the group prefix
 * shown in the constructor plus the class name. It carries the radius, color and X and Y offsets
 * for that effect.
 */
using Xamarin.Forms;

namespace PubgCompanion.Core.Effects
{
    public class ShadowEffect : RoutingEffect
    {
        #region Constructors

        public ShadowEffect()
          : base($"ZalvaVex.{nameof(ShadowEffect)}")
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// These are plain auto-properties, so changing them raises no notification.
        /// </summary>
        public float Radius
        {
            get; set;
        }

        public Color Color
        {
            get; set;
        }

        public float DistanceX
        {
            get; set;
        }

        public float DistanceY
        {
            get; set;
        }

        #endregion
    }
}
