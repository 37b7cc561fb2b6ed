// Stand-in for the AutoCAD .NET API, namespace Autodesk.AutoCAD.Colors: colours by layer, by block,
// by AutoCAD Color Index (ACI, with the index-to-RGB palette computed) and by true colour.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, ByPen = 196, Foreground = 197, LayerOff = 198, LayerFrozen = 199, None = 200 }

    public sealed class Color
    {
        Color(ColorMethod method, short index, System.Drawing.Color value) { ColorMethod = method; ColorIndex = index; _value = value; }
        readonly System.Drawing.Color _value;
        public ColorMethod ColorMethod { get; }
        /// <summary>1..255 for ACI colours, 0 by block, 256 by layer, 7 otherwise.</summary>
        public short ColorIndex { get; }
        public bool IsByAci => ColorMethod == ColorMethod.ByAci;
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public System.Drawing.Color ColorValue => _value;
        public byte Red => _value.R;
        public byte Green => _value.G;
        public byte Blue => _value.B;

        public static Color FromColorIndex(ColorMethod method, short index)
        {
            if (method == ColorMethod.ByLayer) index = 256;
            else if (method == ColorMethod.ByBlock) index = 0;
            else if (index < 0 || index > 256) throw new Runtime.AcadException(Runtime.ErrorStatus.InvalidInput, "colour index " + index);
            return new Color(method, index, AciToRgb(index));
        }
        public static Color FromRgb(byte red, byte green, byte blue) => new Color(ColorMethod.ByColor, 7, System.Drawing.Color.FromArgb(red, green, blue));

        /// <summary>The ACI palette: 1-9 standard colours, 10-249 24 hues in 5 shades each at full and half
        /// saturation, 250-255 greys. By layer, by block and 7 give white.</summary>
        static System.Drawing.Color AciToRgb(int i)
        {
            int[][] basic = { new[] { 255, 255, 255 }, new[] { 255, 0, 0 }, new[] { 255, 255, 0 }, new[] { 0, 255, 0 }, new[] { 0, 255, 255 }, new[] { 0, 0, 255 }, new[] { 255, 0, 255 }, new[] { 255, 255, 255 }, new[] { 128, 128, 128 }, new[] { 192, 192, 192 } };
            if (i <= 9 || i == 256) { var b = basic[i == 256 ? 0 : i]; return System.Drawing.Color.FromArgb(b[0], b[1], b[2]); }
            if (i >= 250) { int g = (int)Math.Round(51 + (i - 250) * 40.8); return System.Drawing.Color.FromArgb(g, g, g); }
            double hue = (i - 10) / 10 * 15.0, v = new[] { 1.0, 0.65, 0.5, 0.3, 0.15 }[(i % 10) / 2], s = i % 2 == 0 ? 1.0 : 0.5;
            Func<double, int> f = n => { double k = (n + hue / 60) % 6; return (int)Math.Round(255 * (v - v * s * Math.Max(0, Math.Min(Math.Min(k, 4 - k), 1)))); };
            return System.Drawing.Color.FromArgb(f(5), f(3), f(1));
        }
        public override string ToString() => IsByLayer ? "BYLAYER" : IsByBlock ? "BYBLOCK" : IsByAci ? ColorIndex.ToString() : Red + "," + Green + "," + Blue;
    }
}
