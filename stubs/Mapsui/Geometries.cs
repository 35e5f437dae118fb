// Stand-in for Mapsui 1.x's geometries (Mapsui.Geometries): points and polygons in map units.
using System.Collections.Generic;

namespace Mapsui.Geometries
{
    public abstract class Geometry
    {
    }

    public class Point : Geometry
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    /// <summary>A closed ring of vertices (the last equal to the first).</summary>
    public class LinearRing : Geometry
    {
        public IList<Point> Vertices { get; } = new List<Point>();
    }

    public class Polygon : Geometry
    {
        public LinearRing ExteriorRing { get; } = new LinearRing();
    }
}
