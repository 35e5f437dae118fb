// Stand-in for Mapsui 1.x's styles (Mapsui.Styles): colours, pens, brushes, vector, label and
// symbol styles, and the registry of symbol bitmaps. Nothing is drawn with them.
using System;
using System.Collections.Generic;
using System.IO;

namespace Mapsui.Styles
{
    /// <summary>A colour with channels from 0 to 255.</summary>
    public class Color
    {
        public Color(int r, int g, int b, int a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public int R { get; }
        public int G { get; }
        public int B { get; }
        public int A { get; }

        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);
        public static Color Red => new Color(255, 0, 0);
        public static Color Yellow => new Color(255, 255, 0);
    }

    public class Brush
    {
        public Brush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class Pen
    {
        public Pen(Color color, double width)
        {
            Color = color;
            Width = width;
        }

        public Color Color { get; }

        public double Width { get; }
    }

    /// <summary>A size and position offset in pixels.</summary>
    public class Offset
    {
        public Offset(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    public interface IStyle
    {
    }

    /// <summary>Fill and outline of areas.</summary>
    public class VectorStyle : IStyle
    {
        public Brush Fill { get; set; }

        public Pen Outline { get; set; }
    }

    public class Font
    {
        public double Size { get; set; } = 10;
    }

    /// <summary>A text drawn at a feature.</summary>
    public class LabelStyle : IStyle
    {
        public enum HorizontalAlignmentEnum
        {
            Left,
            Center,
            Right
        }

        public string Text { get; set; }

        public Font Font { get; } = new Font();

        public Color ForeColor { get; set; } = Color.Black;

        /// <summary>Background behind the text; null for none.</summary>
        public Brush BackColor { get; set; }

        /// <summary>Outline around the letters; null for none.</summary>
        public Pen Halo { get; set; }

        public HorizontalAlignmentEnum HorizontalAlignment { get; set; } = HorizontalAlignmentEnum.Center;
    }

    /// <summary>A registered bitmap drawn at a feature.</summary>
    public class SymbolStyle : IStyle
    {
        /// <summary>Id from <see cref="BitmapRegistry.Register"/>.</summary>
        public int BitmapId { get; set; } = -1;

        public double SymbolScale { get; set; } = 1;

        public Offset SymbolOffset { get; set; } = new Offset(0, 0);
    }

    /// <summary>Keeps the bitmaps that symbol styles refer to by id.</summary>
    public class BitmapRegistry
    {
        private readonly List<byte[]> _bitmaps = new List<byte[]>();

        public static BitmapRegistry Instance { get; } = new BitmapRegistry();

        /// <summary>Copies the stream's bytes and returns the new bitmap's id.</summary>
        public int Register(Stream bitmapData)
        {
            if (bitmapData == null)
                throw new ArgumentNullException(nameof(bitmapData));

            var copy = new MemoryStream();
            bitmapData.CopyTo(copy);
            lock (_bitmaps)
            {
                _bitmaps.Add(copy.ToArray());
                return _bitmaps.Count - 1;
            }
        }
    }
}
