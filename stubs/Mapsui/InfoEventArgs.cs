// Stand-in for Mapsui 1.x's InfoEventArgs: what a tap on the map found.
using System;
using Mapsui.Providers;

namespace Mapsui.UI
{
    public class InfoEventArgs : EventArgs
    {
        /// <summary>The feature under the tap, or null.</summary>
        public Feature Feature { get; set; }
    }
}
