/*
 * Draws text into a WriteableBitmap from glyph images. RegisterFont reads, for each size, the
 * font's glyph strip "{name}_{size}.pgm" from the app's resources under the given path: a binary
 * graymap (P5) whose comment line "# characters ..." lists the characters it holds, each glyph as
 * high as the size and all of equal width. DrawString copies each glyph into the bitmap's pixels
 * in the given colour, the grey level giving the coverage; characters the font lacks leave a gap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NightStandClock.Common
{
    /// <summary>
    /// Holds one decoded glyph strip per font name and size in a static dictionary keyed
    /// "name_size", so a font must be registered at a size before DrawString uses it, and
    /// registering it again replaces the strip. GlyphStrip.Read takes the four header tokens
    /// through ReadToken, which also keeps the characters list from a comment, then reads the pixel
    /// rows. DrawString advances x one glyph width per character, and CopyGlyph writes
    /// premultiplied pixels clipped to the bitmap.
    /// </summary>
    public static class BitmapFont
    {
        private static readonly Dictionary<string, GlyphStrip> _fonts = new Dictionary<string, GlyphStrip>();

        public static void RegisterFont(string path, string name, int[] sizes)
        {
            foreach (var size in sizes)
            {
                // The path is joined to the name with no separator added, so it must end in one:
                // path "Fonts/", name "Clock" and size 48 give "Fonts/Clock_48.pgm".
                var resource = Application.GetResourceStream(new Uri(string.Format("{0}{1}_{2}.pgm", path, name, size), UriKind.Relative));
                if (resource == null)
                {
                    throw new ArgumentException(string.Format("No glyphs for font {0} at size {1}.", name, size));
                }
                using (var stream = resource.Stream)
                {
                    _fonts[Key(name, size)] = GlyphStrip.Read(stream);
                }
            }
        }

        public static void DrawString(WriteableBitmap bitmap, string text, int x, int y, string name, int size, Color color)
        {
            var font = _fonts[Key(name, size)];
            foreach (var character in text ?? string.Empty)
            {
                var index = font.Characters.IndexOf(character);
                if (index >= 0)
                {
                    CopyGlyph(bitmap, font, index, x, y, color);
                }
                x += font.GlyphWidth;
            }
            // One Invalidate after all the glyphs makes the bitmap redraw; null or empty text
            // still invalidates.
            bitmap.Invalidate();
        }

        private static void CopyGlyph(WriteableBitmap bitmap, GlyphStrip font, int index, int x, int y, Color color)
        {
            // The loop bounds clip at the right and bottom edges, while negative positions are
            // skipped inside the loop.
            for (var gy = 0; gy < font.Height && y + gy < bitmap.PixelHeight; gy++)
            {
                for (var gx = 0; gx < font.GlyphWidth && x + gx < bitmap.PixelWidth; gx++)
                {
                    // Glyphs sit side by side in one row of the strip: with Width 120 and
                    // GlyphWidth 10, row 2 of glyph 3 starts at 2*120+30 = 270.
                    var coverage = font.Pixels[gy * font.Width + index * font.GlyphWidth + gx];
                    // Zero coverage leaves the bitmap pixel as it was, and any other coverage
                    // replaces that pixel outright rather than blending with what is under it.
                    if (coverage == 0 || x + gx < 0 || y + gy < 0)
                    {
                        continue;
                    }
                    // WriteableBitmap pixels are premultiplied ARGB.
                    var alpha = color.A * coverage / 255;
                    // Integer division throughout: colour A 255 with coverage 128 gives alpha 128,
                    // and R 255 becomes 255*128/255 = 128.
                    bitmap.Pixels[(y + gy) * bitmap.PixelWidth + x + gx] =
                        (alpha << 24) | (color.R * alpha / 255 << 16) | (color.G * alpha / 255 << 8) | (color.B * alpha / 255);
                }
            }
        }

        private static string Key(string name, int size)
        {
            return name + "_" + size;
        }

        private class GlyphStrip
        {
            public string Characters { get; private set; }
            public int Width { get; private set; }
            public int Height { get; private set; }
            public int GlyphWidth { get; private set; }
            public byte[] Pixels { get; private set; }

            public static GlyphStrip Read(Stream stream)
            {
                // Without a characters comment the list stays empty, so GlyphWidth is the full
                // width and DrawString finds no glyphs at all.
                var strip = new GlyphStrip { Characters = string.Empty };
                var header = new List<string>();
                // The four tokens are magic number, width, height and maximum grey; empty tokens
                // from repeated whitespace or comment lines are not counted.
                while (header.Count < 4)
                {
                    var token = ReadToken(stream, strip);
                    if (token.Length > 0) header.Add(token);
                }
                if (header[0] != "P5" || header[3] != "255")
                {
                    throw new InvalidDataException("Glyphs must be an 8-bit binary graymap (P5).");
                }
                strip.Width = int.Parse(header[1]);
                strip.Height = int.Parse(header[2]);
                // Integer division: 100 columns over 12 characters gives 8, and the last 4 columns
                // are never drawn.
                strip.GlyphWidth = strip.Width / Math.Max(1, strip.Characters.Length);
                strip.Pixels = new byte[strip.Width * strip.Height];
                var read = 0;
                // Stream.Read may return fewer bytes than asked, so it loops; a 0 means the data
                // ended early.
                while (read < strip.Pixels.Length)
                {
                    var count = stream.Read(strip.Pixels, read, strip.Pixels.Length - read);
                    if (count == 0) throw new EndOfStreamException();
                    read += count;
                }
                return strip;
            }

            /// <summary>Reads one header token; a comment naming the characters is kept on the strip.</summary>
            private static string ReadToken(Stream stream, GlyphStrip strip)
            {
                var token = new StringBuilder();
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    if (b == '#')
                    {
                        var comment = new StringBuilder();
                        while ((b = stream.ReadByte()) >= 0 && b != '\n') comment.Append((char)b);
                        var text = comment.ToString().Trim();
                        if (text.StartsWith("characters ")) strip.Characters = text.Substring("characters ".Length);
                        break;
                    }
                    // The single whitespace byte that ends the last header token is consumed here,
                    // so pixel data starts right after it.
                    if (char.IsWhiteSpace((char)b)) break;
                    token.Append((char)b);
                }
                if (b < 0) throw new EndOfStreamException();
                return token.ToString();
            }
        }
    }
}
