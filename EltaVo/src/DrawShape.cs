using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Velvario.MPPPCL.Mpp;

namespace EltaVo
{
    /// <summary>
    /// Draws the bars of the Gantt chart, the team planner and the timeline with System.Drawing.
    ///
    /// The numbers in bar styles follow Microsoft Project's public constants:
    /// - start and end shapes (also progress-line points): PjBarEndShape, 0 none, 1 house up,
    ///   2 house down, 3 diamond, 4-7 triangle up/down/right/left, 8 arrow up, 9 caret down (top),
    ///   10 caret up (bottom), 11 line, 12 square, 13 circled diamond, 14 arrow down,
    ///   15/16 circled triangle up/down, 17/18 circled arrow up/down, 19 circle, 20 star,
    ///   21/22 left/right bracket, 23/24 left/right fade;
    /// - start and end types: PjBarType, 0 solid, 1 framed, 2 dashed (see MilestoneStyle);
    /// - middle shapes: PjBarShape, 0 none, 1 full rectangle, 2 top half, 3 middle third,
    ///   4 bottom half, 5/6/7 line at the top/middle/bottom;
    /// - patterns: PjFillPattern, 0 hollow, 1 solid, 2 light, 3 medium, 4 dark, 5 diagonal left,
    ///   6 diagonal right, 7 diagonal cross, 8 vertical lines, 9 horizontal lines, 10 line cross,
    ///   11 solid (with dashed border);
    /// - colours: an index into the viewer's palette (0 automatic, 1 black, 2 red, 3 yellow,
    ///   4 lime, 5 aqua, 6 blue, 7 fuchsia, 8 white, 9 maroon, 10 green, 11 olive, 12 navy,
    ///   13 purple, 14 teal, 15 gray, 16 silver: the order of TimescaleUtils.ColorItems in the
    ///   site), or, when the style says its colours are RGB, a 0xRRGGBB value (the alpha byte is
    ///   ignored, so Color.ToArgb() values work too).
    ///
    /// Positions: x and y are the bar's start and finish in pixels from offset.X; the bar box is
    /// height pixels tall from offset.Y. Start and end shapes are height x height, centred on x
    /// and y. Splits are pairs (gap start, gap end) in the same units as the task's metrics, so
    /// split * unitWidth is on the pixel scale of x and y.
    /// </summary>
    public static class DrawShape
    {
        /// <summary>
        /// How a start or end shape is painted; the values are those of PjBarType.
        /// cNone paints the shape solid in its colour.
        /// </summary>
        public enum MilestoneStyle
        {
            cNone = 0,
            cFramed = 1,
            cDashed = 2
        }

        private static readonly Color[] Palette =
        {
            Color.Silver,   // automatic, drawn like the site's timescale does
            Color.Black,
            Color.Red,
            Color.Yellow,
            Color.Lime,
            Color.Aqua,
            Color.Blue,
            Color.Fuchsia,
            Color.White,
            Color.Maroon,
            Color.Green,
            Color.Olive,
            Color.Navy,
            Color.Purple,
            Color.Teal,
            Color.Gray,
            Color.Silver
        };

        /// <summary>The fill behind patterned bars and framed shapes.</summary>
        private static readonly Color Paper = Color.White;

        private static Color Lighter(Color c, float share)
        {
            return Color.FromArgb(c.A,
                c.R + (int)((255 - c.R) * share),
                c.G + (int)((255 - c.G) * share),
                c.B + (int)((255 - c.B) * share));
        }

        private static Color Darker(Color c, float share)
        {
            return Color.FromArgb(c.A,
                (int)(c.R * (1 - share)),
                (int)(c.G * (1 - share)),
                (int)(c.B * (1 - share)));
        }

        public static class ScreenGantt
        {
            /// <summary>
            /// A palette colour; an index outside the palette gives black.
            /// </summary>
            public static Color GetColor(int color)
            {
                if (color < 0 || color >= Palette.Length)
                {
                    return Color.Black;
                }
                return Palette[color];
            }

            /// <summary>
            /// With rgb the value is 0xRRGGBB (alpha byte ignored); otherwise a palette index.
            /// </summary>
            public static Color GetColor(int color, bool rgb)
            {
                if (rgb)
                {
                    return Color.FromArgb(255, Color.FromArgb(color));
                }
                return GetColor(color);
            }

            /// <summary>
            /// A brush for a PjFillPattern value. The colours that are really used come back
            /// through fore and back: hollow makes both transparent, solid makes back the same
            /// as fore. Unknown patterns are solid.
            /// </summary>
            public static HatchBrush GetHatchBrush(int pattern, ref Color fore, ref Color back)
            {
                HatchStyle style;
                switch (pattern)
                {
                    case 0:
                        fore = Color.Transparent;
                        back = Color.Transparent;
                        style = HatchStyle.Percent50;
                        break;
                    case 2: style = HatchStyle.Percent25; break;
                    case 3: style = HatchStyle.Percent50; break;
                    case 4: style = HatchStyle.Percent75; break;
                    case 5: style = HatchStyle.ForwardDiagonal; break;
                    case 6: style = HatchStyle.BackwardDiagonal; break;
                    case 7: style = HatchStyle.DiagonalCross; break;
                    case 8: style = HatchStyle.Vertical; break;
                    case 9: style = HatchStyle.Horizontal; break;
                    case 10: style = HatchStyle.Cross; break;
                    default:
                        back = fore;
                        style = HatchStyle.Percent50;
                        break;
                }
                return new HatchBrush(style, fore, back);
            }

            /// <summary>
            /// A flat bar whose colours are palette indexes.
            /// </summary>
            public static void BarS(Graphics g, int startShape, int startType, int startColor,
                int middleShape, int middlePattern, int middleColor,
                int endShape, int endType, int endColor,
                int x, int y, Point offset, int height, double[] splits, bool slack,
                float unitWidth, bool showSplit)
            {
                BarS(g, startShape, startType, startColor, middleShape, middlePattern, middleColor,
                    endShape, endType, endColor, x, y, offset, height, splits, slack, unitWidth, showSplit, 0);
            }

            /// <summary>
            /// A flat bar. colorRGB other than 0 means the three colours are RGB values.
            /// </summary>
            public static void BarS(Graphics g, int startShape, int startType, int startColor,
                int middleShape, int middlePattern, int middleColor,
                int endShape, int endType, int endColor,
                int x, int y, Point offset, int height, double[] splits, bool slack,
                float unitWidth, bool showSplit, int colorRGB)
            {
                Bar(g, startShape, startType, startColor, middleShape, middlePattern, middleColor,
                    endShape, endType, endColor, x, y, offset, height, splits, slack, unitWidth,
                    showSplit, colorRGB != 0, false);
            }

            /// <summary>
            /// The same bar with a shaded (top light, bottom dark) solid middle.
            /// </summary>
            public static void BarS3D(Graphics g, int startShape, int startType, int startColor,
                int middleShape, int middlePattern, int middleColor,
                int endShape, int endType, int endColor,
                int x, int y, Point offset, int height, double[] splits, bool slack,
                float unitWidth, bool showSplit, int colorRGB)
            {
                Bar(g, startShape, startType, startColor, middleShape, middlePattern, middleColor,
                    endShape, endType, endColor, x, y, offset, height, splits, slack, unitWidth,
                    showSplit, colorRGB != 0, true);
            }

            private static void Bar(Graphics g, int startShape, int startType, int startColor,
                int middleShape, int middlePattern, int middleColor,
                int endShape, int endType, int endColor,
                int x, int y, Point offset, int height, double[] splits, bool slack,
                float unitWidth, bool showSplit, bool rgb, bool threeD)
            {
                if (height <= 0)
                {
                    return;
                }
                int from = Math.Min(x, y);
                int to = Math.Max(x, y);
                Rectangle band = MiddleBand(middleShape, offset.Y, height);
                if (!band.IsEmpty && to > from)
                {
                    Color color = GetColor(middleColor, rgb);
                    List<int[]> gaps = new List<int[]>();
                    List<int[]> pieces = Pieces(from, to, showSplit && !slack ? splits : null, unitWidth, gaps);
                    foreach (int[] piece in pieces)
                    {
                        FillMiddle(g, new Rectangle(offset.X + piece[0], band.Y, piece[1] - piece[0], band.Height),
                            middlePattern, color, threeD);
                    }
                    using (Pen dots = new Pen(color))
                    {
                        dots.DashStyle = DashStyle.Dot;
                        int mid = band.Y + band.Height / 2;
                        foreach (int[] gap in gaps)
                        {
                            g.DrawLine(dots, offset.X + gap[0], mid, offset.X + gap[1], mid);
                        }
                    }
                }
                DrawEnd(g, startShape, startType, GetColor(startColor, rgb), offset.X + x, offset.Y, height);
                DrawEnd(g, endShape, endType, GetColor(endColor, rgb), offset.X + y, offset.Y, height);
            }

            /// <summary>
            /// The rows the middle shape covers, or an empty rectangle for none.
            /// </summary>
            private static Rectangle MiddleBand(int shape, int top, int height)
            {
                int line = Math.Max(2, height / 6);
                switch (shape)
                {
                    case 1: return new Rectangle(0, top, 1, height);
                    case 2: return new Rectangle(0, top, 1, height / 2);
                    case 3: return new Rectangle(0, top + height / 3, 1, height - 2 * (height / 3));
                    case 4: return new Rectangle(0, top + height - height / 2, 1, height / 2);
                    case 5: return new Rectangle(0, top, 1, line);
                    case 6: return new Rectangle(0, top + (height - line) / 2, 1, line);
                    case 7: return new Rectangle(0, top + height - line, 1, line);
                    default: return Rectangle.Empty;
                }
            }

            /// <summary>
            /// Cuts [from, to) at the split gaps; the gaps inside the bar are added to gaps.
            /// </summary>
            private static List<int[]> Pieces(int from, int to, double[] splits, float unitWidth, List<int[]> gaps)
            {
                List<int[]> pieces = new List<int[]>();
                int start = from;
                if (splits != null)
                {
                    for (int i = 0; i + 1 < splits.Length; i += 2)
                    {
                        int gapStart = Math.Max(start, (int)Math.Round(splits[i] * unitWidth));
                        int gapEnd = Math.Min(to, (int)Math.Round(splits[i + 1] * unitWidth));
                        if (gapEnd <= gapStart)
                        {
                            continue;
                        }
                        if (gapStart > start)
                        {
                            pieces.Add(new[] { start, gapStart });
                        }
                        gaps.Add(new[] { gapStart, gapEnd });
                        start = gapEnd;
                    }
                }
                if (to > start)
                {
                    pieces.Add(new[] { start, to });
                }
                return pieces;
            }

            private static void FillMiddle(Graphics g, Rectangle r, int pattern, Color color, bool threeD)
            {
                if (r.Width <= 0 || r.Height <= 0)
                {
                    return;
                }
                bool solid = pattern == 1 || pattern == 11 || pattern < 0 || pattern > 11;
                if (solid && threeD && r.Height > 2)
                {
                    using (LinearGradientBrush shade = new LinearGradientBrush(
                        new Rectangle(r.X, r.Y - 1, r.Width, r.Height + 2), Color.White, Color.Black, LinearGradientMode.Vertical))
                    {
                        ColorBlend blend = new ColorBlend();
                        blend.Colors = new[] { Lighter(color, 0.6f), color, Darker(color, 0.4f) };
                        blend.Positions = new[] { 0f, 0.5f, 1f };
                        shade.InterpolationColors = blend;
                        g.FillRectangle(shade, r);
                    }
                    return;
                }
                Color fore = color;
                Color back = Paper;
                using (HatchBrush brush = GetHatchBrush(pattern, ref fore, ref back))
                {
                    if (pattern != 0)
                    {
                        g.FillRectangle(brush, r);
                    }
                }
                if (!solid)
                {
                    using (Pen frame = new Pen(color))
                    {
                        g.DrawRectangle(frame, r.X, r.Y, r.Width - 1, r.Height - 1);
                    }
                }
            }

            /// <summary>
            /// A start or end shape (also a progress-line point). x is the centre of the shape,
            /// y its top, size its width and height; style is a MilestoneStyle (PjBarType) value.
            /// </summary>
            public static void PStartEnd(Graphics g, int shape, int style, int color, int x, int y, int size, bool rgb)
            {
                DrawEnd(g, shape, style, GetColor(color, rgb), x, y, size);
            }

            /// <summary>
            /// A left-aligned label text: the text and font of each position (left of the bar,
            /// inside, right of it, above and below). Left and right texts keep a gap of half the
            /// bar height plus 2 pixels from the bar ends, so they clear the start and end shapes.
            /// leftLength and rightLength give how far the drawn texts reach left of x and right
            /// of y (0 when nothing sticks out). On screen the text is drawn without
            /// anti-aliasing, so the image's transparent key colour stays clean; printing smooths
            /// it.
            /// </summary>
            public static void Text(ViewData view, Graphics g,
                string left, Font leftFont, Color leftColor,
                string inside, Font insideFont, Color insideColor,
                string right, Font rightFont, Color rightColor,
                string top, Font topFont, Color topColor,
                string bottom, Font bottomFont, Color bottomColor,
                int x, int y, Point offset, int height,
                out int leftLength, out int rightLength, bool printing)
            {
                leftLength = 0;
                rightLength = 0;
                TextRenderingHint hint = g.TextRenderingHint;
                g.TextRenderingHint = printing ? TextRenderingHint.AntiAliasGridFit : TextRenderingHint.SingleBitPerPixelGridFit;
                try
                {
                    int from = Math.Min(x, y);
                    int to = Math.Max(x, y);
                    int gap = height / 2 + 2;
                    using (StringFormat plain = new StringFormat(StringFormat.GenericDefault))
                    {
                        plain.FormatFlags |= StringFormatFlags.NoWrap;
                        if (!string.IsNullOrEmpty(left) && leftFont != null)
                        {
                            SizeF size = g.MeasureString(left, leftFont);
                            float tx = offset.X + from - gap - size.Width;
                            float ty = offset.Y + (height - size.Height) / 2f;
                            DrawText(g, left, leftFont, leftColor, tx, ty, plain);
                            leftLength = gap + (int)Math.Ceiling(size.Width);
                        }
                        if (!string.IsNullOrEmpty(right) && rightFont != null)
                        {
                            SizeF size = g.MeasureString(right, rightFont);
                            float tx = offset.X + to + gap;
                            float ty = offset.Y + (height - size.Height) / 2f;
                            DrawText(g, right, rightFont, rightColor, tx, ty, plain);
                            rightLength = gap + (int)Math.Ceiling(size.Width);
                        }
                        if (!string.IsNullOrEmpty(top) && topFont != null)
                        {
                            SizeF size = g.MeasureString(top, topFont);
                            float tx = offset.X + (from + to - size.Width) / 2f;
                            DrawText(g, top, topFont, topColor, tx, offset.Y - size.Height, plain);
                            Overhang(size.Width, to - from, ref leftLength, ref rightLength);
                        }
                        if (!string.IsNullOrEmpty(bottom) && bottomFont != null)
                        {
                            SizeF size = g.MeasureString(bottom, bottomFont);
                            float tx = offset.X + (from + to - size.Width) / 2f;
                            DrawText(g, bottom, bottomFont, bottomColor, tx, offset.Y + height, plain);
                            Overhang(size.Width, to - from, ref leftLength, ref rightLength);
                        }
                    }
                    if (!string.IsNullOrEmpty(inside) && insideFont != null && to > from)
                    {
                        using (StringFormat centred = new StringFormat(StringFormat.GenericDefault))
                        using (SolidBrush brush = new SolidBrush(insideColor))
                        {
                            centred.Alignment = StringAlignment.Center;
                            centred.LineAlignment = StringAlignment.Center;
                            centred.FormatFlags |= StringFormatFlags.NoWrap;
                            centred.Trimming = StringTrimming.EllipsisCharacter;
                            g.DrawString(inside, insideFont, brush,
                                new RectangleF(offset.X + from, offset.Y, to - from, height), centred);
                        }
                    }
                }
                finally
                {
                    g.TextRenderingHint = hint;
                }
            }

            private static void DrawText(Graphics g, string text, Font font, Color color, float x, float y, StringFormat format)
            {
                using (SolidBrush brush = new SolidBrush(color))
                {
                    g.DrawString(text, font, brush, x, y, format);
                }
            }

            private static void Overhang(float textWidth, int barWidth, ref int leftLength, ref int rightLength)
            {
                int side = (int)Math.Ceiling((textWidth - barWidth) / 2f);
                if (side > leftLength) leftLength = side;
                if (side > rightLength) rightLength = side;
            }
        }

        public static class ScreenTeamPlanner
        {
            /// <summary>
            /// A team-planner bar from start to finish (pixels from offset.X), height pixels tall.
            /// Colours are RGB values. A bar is painted in passes: drawFill paints the fill,
            /// drawText writes the text and the frame; topEdge and bottomEdge say whether this
            /// row holds the bar's top or bottom edge (a bar can run over several rows), which
            /// then gets its frame line and 1 pixel of space. With neither drawFill nor drawText
            /// the call marks a period over whole rows (overallocation, group rows): a light tint
            /// of the fill with a frame in the border colour. unitWidth is the width of one day:
            /// bars shorter than a pixel are drawn one pixel wide.
            /// </summary>
            public static void Bar(Graphics g, int fill, int border, int start, int finish, Point offset,
                int height, float unitWidth, string text, bool topEdge, bool bottomEdge, bool drawFill, bool drawText)
            {
                if (height <= 0)
                {
                    return;
                }
                int from = Math.Min(start, finish);
                int width = Math.Max(1, Math.Abs(finish - start));
                Color fillColor = ScreenGantt.GetColor(fill, true);
                Color borderColor = ScreenGantt.GetColor(border, true);

                if (!drawFill && !drawText)
                {
                    Rectangle period = new Rectangle(offset.X + from, offset.Y, width, height);
                    using (SolidBrush tint = new SolidBrush(Lighter(fillColor, 0.6f)))
                    using (Pen frame = new Pen(borderColor))
                    {
                        g.FillRectangle(tint, period);
                        g.DrawRectangle(frame, period.X, period.Y, period.Width - 1, period.Height - 1);
                    }
                    return;
                }

                int topY = offset.Y + (topEdge ? 1 : 0);
                int bottomY = offset.Y + height - (bottomEdge ? 1 : 0);
                Rectangle r = new Rectangle(offset.X + from, topY, width, Math.Max(1, bottomY - topY));
                if (drawFill)
                {
                    using (SolidBrush brush = new SolidBrush(fillColor))
                    {
                        g.FillRectangle(brush, r);
                    }
                }
                if (drawText)
                {
                    if (!string.IsNullOrEmpty(text) && r.Width > 4)
                    {
                        TextRenderingHint hint = g.TextRenderingHint;
                        g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                        using (Font font = new Font("Arial", 8f))
                        using (SolidBrush brush = new SolidBrush(ReadableOn(fillColor)))
                        using (StringFormat format = new StringFormat(StringFormat.GenericDefault))
                        {
                            format.LineAlignment = StringAlignment.Center;
                            format.FormatFlags |= StringFormatFlags.NoWrap;
                            format.Trimming = StringTrimming.EllipsisCharacter;
                            g.DrawString(text, font, brush, new RectangleF(r.X + 2, r.Y, r.Width - 4, r.Height), format);
                        }
                        g.TextRenderingHint = hint;
                    }
                    using (Pen frame = new Pen(borderColor))
                    {
                        int right = r.Right - 1;
                        int bottom = r.Bottom - 1;
                        g.DrawLine(frame, r.X, r.Y, r.X, bottom);
                        g.DrawLine(frame, right, r.Y, right, bottom);
                        if (topEdge) g.DrawLine(frame, r.X, r.Y, right, r.Y);
                        if (bottomEdge) g.DrawLine(frame, r.X, bottom, right, bottom);
                    }
                }
            }

            internal static Color ReadableOn(Color back)
            {
                int light = (back.R * 299 + back.G * 587 + back.B * 114) / 1000;
                return light >= 140 ? Color.Black : Color.White;
            }
        }

        public static class ScreenTimeline
        {
            /// <summary>
            /// A timeline bar from x to y (pixels from offset.X), height pixels tall, in the
            /// style's back colour with its text colour and font. leftText (the name) is written
            /// in the bar's first line when showLeft, rightText (the dates) in the line below when
            /// showRight; drawFill paints the bar and drawFrame its outline. A milestone is a
            /// diamond at x, half the height tall, with its texts to its right.
            /// </summary>
            public static void Bar(Graphics g, BarStyleTimeline style, int x, int y, Point offset, int height,
                float unitWidth, string leftText, string rightText, bool showLeft, bool showRight,
                bool drawFill, bool drawFrame, bool milestone)
            {
                if (height <= 0)
                {
                    return;
                }
                Color back = Color.FromArgb(255, Color.FromArgb(style.BackColor));
                Color fore = Color.FromArgb(255, Color.FromArgb(style.Color));
                Rectangle textArea;
                if (milestone)
                {
                    int size = Math.Max(4, height / 2);
                    int top = offset.Y + (height - size) / 2;
                    int cx = offset.X + x;
                    Point[] diamond =
                    {
                        new Point(cx, top), new Point(cx + size / 2, top + size / 2),
                        new Point(cx, top + size), new Point(cx - size / 2, top + size / 2)
                    };
                    if (drawFill)
                    {
                        using (SolidBrush brush = new SolidBrush(back))
                        {
                            g.FillPolygon(brush, diamond);
                        }
                    }
                    if (drawFrame)
                    {
                        using (Pen frame = new Pen(Darker(back, 0.3f)))
                        {
                            g.DrawPolygon(frame, diamond);
                        }
                    }
                    textArea = new Rectangle(cx + size / 2 + 2, offset.Y, 1000, height);
                }
                else
                {
                    Rectangle r = new Rectangle(offset.X + Math.Min(x, y), offset.Y, Math.Max(1, Math.Abs(y - x)), height);
                    if (drawFill)
                    {
                        using (SolidBrush brush = new SolidBrush(back))
                        {
                            g.FillRectangle(brush, r);
                        }
                    }
                    if (drawFrame)
                    {
                        using (Pen frame = new Pen(Darker(back, 0.3f)))
                        {
                            g.DrawRectangle(frame, r.X, r.Y, r.Width - 1, r.Height - 1);
                        }
                    }
                    textArea = r;
                }
                if ((!showLeft || string.IsNullOrEmpty(leftText)) && (!showRight || string.IsNullOrEmpty(rightText)))
                {
                    return;
                }
                TextRenderingHint hint = g.TextRenderingHint;
                g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                using (Font font = TimelineFont(style.TextStyle))
                using (SolidBrush brush = new SolidBrush(fore))
                using (StringFormat format = new StringFormat(StringFormat.GenericDefault))
                {
                    format.FormatFlags |= StringFormatFlags.NoWrap;
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    float lineHeight = font.GetHeight(g);
                    float top = textArea.Y + 1;
                    if (showLeft && !string.IsNullOrEmpty(leftText))
                    {
                        g.DrawString(leftText, font, brush, new RectangleF(textArea.X, top, textArea.Width, lineHeight), format);
                        top += lineHeight;
                    }
                    if (showRight && !string.IsNullOrEmpty(rightText) && top + lineHeight <= textArea.Bottom + 1)
                    {
                        g.DrawString(rightText, font, brush, new RectangleF(textArea.X, top, textArea.Width, lineHeight), format);
                    }
                }
                g.TextRenderingHint = hint;
            }

            private static Font TimelineFont(TextStyleEx text)
            {
                if (text == null || string.IsNullOrEmpty(text.FontName) || text.FontSize <= 0)
                {
                    return new Font("Arial", 8f);
                }
                FontStyle fs = FontStyle.Regular;
                if (text.Bold) fs |= FontStyle.Bold;
                if (text.Italic) fs |= FontStyle.Italic;
                if (text.Underline) fs |= FontStyle.Underline;
                return new Font(text.FontName, text.FontSize, fs, GraphicsUnit.Point);
            }
        }

        /// <summary>
        /// Paints one PjBarEndShape in the size x size box whose top centre is (cx, top).
        /// </summary>
        private static void DrawEnd(Graphics g, int shape, int type, Color color, int cx, int top, int size)
        {
            if (shape <= 0 || size <= 0)
            {
                return;
            }
            RectangleF box = new RectangleF(cx - size / 2f, top, size, size);
            bool circled = shape == 13 || (shape >= 15 && shape <= 18);
            if (shape == 23 || shape == 24)
            {
                // Fades: the bar colour runs out to transparent over half a box.
                RectangleF half = shape == 23 ? new RectangleF(box.X, box.Y, size / 2f, size) : new RectangleF(cx, box.Y, size / 2f, size);
                Color from = shape == 23 ? Color.FromArgb(0, color) : color;
                Color to = shape == 23 ? color : Color.FromArgb(0, color);
                using (LinearGradientBrush fade = new LinearGradientBrush(new RectangleF(half.X - 1, half.Y, half.Width + 2, half.Height), from, to, LinearGradientMode.Horizontal))
                {
                    g.FillRectangle(fade, half);
                }
                return;
            }
            using (GraphicsPath outer = circled ? Circle(box) : ShapePath(shape, box))
            {
                if (outer == null)
                {
                    return;
                }
                Paint(g, outer, type, color);
                if (circled)
                {
                    RectangleF inner = RectangleF.Inflate(box, -size / 4f, -size / 4f);
                    int symbol = shape == 13 ? 3 : shape == 15 ? 4 : shape == 16 ? 5 : shape == 17 ? 8 : 14;
                    using (GraphicsPath mark = ShapePath(symbol, inner))
                    using (SolidBrush brush = new SolidBrush(type == 0 ? Paper : color))
                    {
                        g.FillPath(brush, mark);
                    }
                }
            }
        }

        /// <summary>
        /// Solid (0) fills in the colour; framed (1) and dashed (2) fill white and draw the
        /// outline, dashed with a dashed pen. Open shapes (line, brackets) are drawn with a pen.
        /// </summary>
        private static void Paint(Graphics g, GraphicsPath path, int type, Color color)
        {
            bool open = path.PointCount > 0 && path.PathTypes.Length > 0 && !IsClosed(path);
            if (open)
            {
                using (Pen pen = new Pen(color, 2f))
                {
                    if (type == 2) pen.DashStyle = DashStyle.Dash;
                    g.DrawPath(pen, path);
                }
                return;
            }
            if (type == 1 || type == 2)
            {
                using (SolidBrush paper = new SolidBrush(Paper))
                using (Pen pen = new Pen(color))
                {
                    if (type == 2) pen.DashStyle = DashStyle.Dash;
                    g.FillPath(paper, path);
                    g.DrawPath(pen, path);
                }
                return;
            }
            using (SolidBrush brush = new SolidBrush(color))
            {
                g.FillPath(brush, path);
            }
        }

        private static bool IsClosed(GraphicsPath path)
        {
            byte[] types = path.PathTypes;
            return (types[types.Length - 1] & (byte)PathPointType.CloseSubpath) != 0;
        }

        private static GraphicsPath Circle(RectangleF box)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(box);
            return path;
        }

        private static GraphicsPath Polygon(params PointF[] points)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(points);
            return path;
        }

        private static GraphicsPath ShapePath(int shape, RectangleF b)
        {
            float l = b.Left, r = b.Right, t = b.Top, bt = b.Bottom;
            float c = b.Left + b.Width / 2f, m = b.Top + b.Height / 2f;
            float hw = b.Width / 3f;            // half width of houses and arrow shafts' heads
            float shaft = Math.Max(1f, b.Width / 6f);
            switch (shape)
            {
                case 1:
                    return Polygon(new PointF(c - hw, bt), new PointF(c - hw, t + hw), new PointF(c, t),
                        new PointF(c + hw, t + hw), new PointF(c + hw, bt));
                case 2:
                    return Polygon(new PointF(c - hw, t), new PointF(c + hw, t), new PointF(c + hw, bt - hw),
                        new PointF(c, bt), new PointF(c - hw, bt - hw));
                case 3:
                    return Polygon(new PointF(c, t), new PointF(r, m), new PointF(c, bt), new PointF(l, m));
                case 4:
                    return Polygon(new PointF(c, t), new PointF(r, bt), new PointF(l, bt));
                case 5:
                    return Polygon(new PointF(l, t), new PointF(r, t), new PointF(c, bt));
                case 6:
                    return Polygon(new PointF(l, t), new PointF(r, m), new PointF(l, bt));
                case 7:
                    return Polygon(new PointF(r, t), new PointF(l, m), new PointF(r, bt));
                case 8:
                    return Polygon(new PointF(c, t), new PointF(r, m), new PointF(c + shaft, m), new PointF(c + shaft, bt),
                        new PointF(c - shaft, bt), new PointF(c - shaft, m), new PointF(l, m));
                case 14:
                    return Polygon(new PointF(c, bt), new PointF(l, m), new PointF(c - shaft, m), new PointF(c - shaft, t),
                        new PointF(c + shaft, t), new PointF(c + shaft, m), new PointF(r, m));
                case 9:
                    return Polygon(new PointF(l, t), new PointF(r, t), new PointF(c, m));
                case 10:
                    return Polygon(new PointF(c, m), new PointF(r, bt), new PointF(l, bt));
                case 11:
                    {
                        GraphicsPath line = new GraphicsPath();
                        line.AddLine(c, t, c, bt);
                        return line;
                    }
                case 12:
                    {
                        GraphicsPath square = new GraphicsPath();
                        square.AddRectangle(RectangleF.Inflate(b, -b.Width / 6f, -b.Height / 6f));
                        return square;
                    }
                case 19:
                    return Circle(b);
                case 20:
                    {
                        PointF[] star = new PointF[10];
                        for (int i = 0; i < 10; i++)
                        {
                            double angle = -Math.PI / 2 + i * Math.PI / 5;
                            float radius = (i % 2 == 0 ? 1f : 0.4f) * b.Width / 2f;
                            star[i] = new PointF(c + (float)(radius * Math.Cos(angle)), m + (float)(radius * Math.Sin(angle)));
                        }
                        return Polygon(star);
                    }
                case 21:
                    {
                        GraphicsPath bracket = new GraphicsPath();
                        bracket.AddLines(new[] { new PointF(c + hw, t + 1), new PointF(c, t + 1), new PointF(c, bt - 1), new PointF(c + hw, bt - 1) });
                        return bracket;
                    }
                case 22:
                    {
                        GraphicsPath bracket = new GraphicsPath();
                        bracket.AddLines(new[] { new PointF(c - hw, t + 1), new PointF(c, t + 1), new PointF(c, bt - 1), new PointF(c - hw, bt - 1) });
                        return bracket;
                    }
                default:
                    return null;
            }
        }
    }
}
