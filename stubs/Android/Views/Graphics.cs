// Stand-in for Android.Graphics (Color, Point, Canvas) and Android.Graphics.Drawables (no rendering here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint argb;
        public Color(int argb) { this.argb = unchecked((uint)argb); }
        public Color(int r, int g, int b, int a) { argb = (uint)(((a & 255) << 24) | ((r & 255) << 16) | ((g & 255) << 8) | (b & 255)); }

        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;
        public int ToArgb() => unchecked((int)argb);
        public static Color Argb(int a, int r, int g, int b) => new Color(r, g, b, a);

        // "#RRGGBB" or "#AARRGGBB".
        public static Color ParseColor(string colorString)
        {
            // Only the hex forms are accepted, so colour names such as "red" throw here, though
            // Android's Color.parseColor accepts a set of them.
            if (colorString != null && colorString.StartsWith("#") && (colorString.Length == 7 || colorString.Length == 9)
                && uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
                return new Color(unchecked((int)(colorString.Length == 7 ? v | 0xFF000000 : v)));
            throw new ArgumentException("Unknown color: " + colorString);
        }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Transparent => new Color(0);
        public static Color Gray => new Color(unchecked((int)0xFF808080));
        public static Color DarkGray => new Color(unchecked((int)0xFFA9A9A9));
        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));

        public static implicit operator int(Color c) => c.ToArgb();
        public override bool Equals(object obj) => obj is Color c && c.argb == argb;
        public override int GetHashCode() => (int)argb;
        public override string ToString() => "#" + argb.ToString("X8");
    }

    public class Point : Java.Lang.Object
    {
        public int X { get; set; }
        public int Y { get; set; }
        public Point(int x, int y) { X = x; Y = y; }
        public override bool Equals(object obj) => obj is Point p && p.X == X && p.Y == Y;
        public override int GetHashCode() => X * 31 + Y;
        public override string ToString() => $"Point({X}, {Y})";
    }

    // A draw pass target; nothing is painted.
    public class Canvas : Java.Lang.Object
    {
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        // "#AARRGGBB" colours for the screen dump (empty when the drawable has none).
        internal virtual IEnumerable<int> DumpColors => Enumerable.Empty<int>();
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
        internal override IEnumerable<int> DumpColors => new[] { Color.ToArgb() };
    }

    public class GradientDrawable : Drawable
    {
        int[] colors = new int[0];
        public void SetColor(int argb) => colors = new[] { argb };
        public void SetColors(int[] colors) => this.colors = (int[])colors.Clone();
        internal override IEnumerable<int> DumpColors => colors;
    }

    // An image (or any other drawable file) from the res folder.
    public class BitmapDrawable : Drawable
    {
        internal BitmapDrawable() { }
    }
}
