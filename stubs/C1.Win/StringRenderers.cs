// Stand-in for the maker's shared drawing library (namespace C1.Win.Drawing): string renderers
// that draw a text with some of its character ranges on a highlight background, as the grid does
// to show the matches of a search. StringRendererGDI draws with TextRenderer (GDI), and
// StringRendererGDIPlus with Graphics.DrawString (GDI+).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Win.Drawing
{
	/// <summary>
	/// Draws text through GDI (<see cref="TextRenderer"/>) with highlighted substrings.
	/// </summary>
	public static class StringRendererGDI
	{
		private const TextFormatFlags AlignmentFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.Right |
			TextFormatFlags.VerticalCenter | TextFormatFlags.Bottom;

		/// <summary>
		/// Fills the background of each character range with the highlight color, then draws the text.
		/// </summary>
		/// <param name="g">The graphics to draw on.</param>
		/// <param name="font">The font of the text.</param>
		/// <param name="format">The GDI format flags of the text.</param>
		/// <param name="foreColor">The color of the text.</param>
		/// <param name="rect">The rectangle the text is drawn in.</param>
		/// <param name="text">The text.</param>
		/// <param name="highlightColor">The background color of the highlighted ranges.</param>
		/// <param name="ranges">The ranges to highlight, or null.</param>
		public static void HighlightSubstring(Graphics g, Font font, TextFormatFlags format, Color foreColor, Rectangle rect,
			string text, Color highlightColor, IList<CharacterRange> ranges)
		{
			List<CharacterRange> valid = StringRendererGDIPlus.ValidRanges(text, ranges);
			if (valid.Count > 0 && !highlightColor.IsEmpty)
			{
				using (SolidBrush brush = new SolidBrush(highlightColor))
				{
					foreach (Rectangle r in GetRangeBounds(g, font, format, rect, text, valid))
					{
						Rectangle fill = Rectangle.Intersect(r, rect);
						if (fill.Width > 0 && fill.Height > 0)
							g.FillRectangle(brush, fill);
					}
				}
			}
			TextRenderer.DrawText(g, text, font, rect, foreColor, format);
		}

		// Single-line text is measured by its prefixes as GDI lays it out; wrapped text is
		// measured by GDI+ with the same alignment.
		private static IEnumerable<Rectangle> GetRangeBounds(Graphics g, Font font, TextFormatFlags format, Rectangle rect,
			string text, List<CharacterRange> ranges)
		{
			TextFormatFlags measure = (format & ~AlignmentFlags) | TextFormatFlags.NoPadding;
			Size proposed = new Size(rect.Width, int.MaxValue);
			Size noPad = TextRenderer.MeasureText(g, text, font, proposed, measure);
			Size oneLine = TextRenderer.MeasureText(g, "A", font, proposed, measure);
			bool multiLine = text.IndexOf('\n') >= 0 || ((format & TextFormatFlags.WordBreak) != 0 && noPad.Height > oneLine.Height);
			if (multiLine)
			{
				using (StringFormat sf = ToStringFormat(format))
				{
					foreach (RectangleF r in StringRendererGDIPlus.MeasureRanges(g, font, sf, rect, text, ranges))
						yield return Rectangle.Round(r);
				}
				yield break;
			}

			measure |= TextFormatFlags.SingleLine;
			Size padded = TextRenderer.MeasureText(g, text, font, proposed, (format & ~AlignmentFlags) | TextFormatFlags.SingleLine);
			int pad = Math.Max(0, (padded.Width - noPad.Width) / 2);
			int x;
			if ((format & TextFormatFlags.HorizontalCenter) != 0)
				x = rect.X + (rect.Width - noPad.Width) / 2;
			else if ((format & TextFormatFlags.Right) != 0)
				x = rect.Right - pad - noPad.Width;
			else
				x = rect.X + pad;
			int y;
			if ((format & TextFormatFlags.VerticalCenter) != 0)
				y = rect.Y + (rect.Height - noPad.Height) / 2;
			else if ((format & TextFormatFlags.Bottom) != 0)
				y = rect.Bottom - noPad.Height;
			else
				y = rect.Y;

			foreach (CharacterRange range in ranges)
			{
				int start = range.First == 0 ? 0 : TextRenderer.MeasureText(g, text.Substring(0, range.First), font, proposed, measure).Width;
				int end = TextRenderer.MeasureText(g, text.Substring(0, range.First + range.Length), font, proposed, measure).Width;
				yield return new Rectangle(x + start, y, end - start, noPad.Height);
			}
		}

		private static StringFormat ToStringFormat(TextFormatFlags format)
		{
			StringFormat sf = new StringFormat();
			if ((format & TextFormatFlags.HorizontalCenter) != 0)
				sf.Alignment = StringAlignment.Center;
			else if ((format & TextFormatFlags.Right) != 0)
				sf.Alignment = StringAlignment.Far;
			if ((format & TextFormatFlags.VerticalCenter) != 0)
				sf.LineAlignment = StringAlignment.Center;
			else if ((format & TextFormatFlags.Bottom) != 0)
				sf.LineAlignment = StringAlignment.Far;
			if ((format & TextFormatFlags.WordBreak) == 0)
				sf.FormatFlags |= StringFormatFlags.NoWrap;
			if ((format & TextFormatFlags.RightToLeft) != 0)
				sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			return sf;
		}
	}

	/// <summary>
	/// Draws text through GDI+ (<see cref="Graphics.DrawString(string, Font, Brush, RectangleF, StringFormat)"/>) with highlighted substrings.
	/// </summary>
	public static class StringRendererGDIPlus
	{
		// GDI+ measures at most 32 character ranges at once.
		private const int MaxRangesPerMeasure = 32;

		/// <summary>
		/// Fills the background of each character range with the highlight brush, then draws the text.
		/// </summary>
		/// <param name="g">The graphics to draw on.</param>
		/// <param name="font">The font of the text.</param>
		/// <param name="format">The string format of the text.</param>
		/// <param name="brush">The brush of the text.</param>
		/// <param name="rect">The rectangle the text is drawn in.</param>
		/// <param name="text">The text.</param>
		/// <param name="highlightBrush">The brush of the highlighted ranges' background.</param>
		/// <param name="ranges">The ranges to highlight, or null.</param>
		public static void HighlightSubstring(Graphics g, Font font, StringFormat format, Brush brush, Rectangle rect,
			string text, Brush highlightBrush, IList<CharacterRange> ranges)
		{
			List<CharacterRange> valid = ValidRanges(text, ranges);
			if (valid.Count > 0 && highlightBrush != null)
			{
				foreach (RectangleF r in MeasureRanges(g, font, format, rect, text, valid))
				{
					RectangleF fill = RectangleF.Intersect(r, rect);
					if (fill.Width > 0 && fill.Height > 0)
						g.FillRectangle(highlightBrush, fill);
				}
			}
			g.DrawString(text, font, brush, rect, format);
		}

		// Ranges that lie outside the text (for example after it was cut) or are empty are left out.
		internal static List<CharacterRange> ValidRanges(string text, IList<CharacterRange> ranges)
		{
			List<CharacterRange> valid = new List<CharacterRange>();
			if (ranges == null || string.IsNullOrEmpty(text))
				return valid;
			foreach (CharacterRange range in ranges)
			{
				if (range.First >= 0 && range.Length > 0 && range.First + range.Length <= text.Length)
					valid.Add(range);
			}
			return valid;
		}

		internal static IEnumerable<RectangleF> MeasureRanges(Graphics g, Font font, StringFormat format, Rectangle rect,
			string text, List<CharacterRange> ranges)
		{
			List<RectangleF> result = new List<RectangleF>();
			using (Matrix identity = new Matrix())
			using (StringFormat sf = format != null ? (StringFormat)format.Clone() : new StringFormat())
			{
				for (int i = 0; i < ranges.Count; i += MaxRangesPerMeasure)
				{
					sf.SetMeasurableCharacterRanges(ranges.GetRange(i, Math.Min(MaxRangesPerMeasure, ranges.Count - i)).ToArray());
					foreach (Region region in g.MeasureCharacterRanges(text, font, rect, sf))
					{
						using (region)
						{
							foreach (RectangleF r in region.GetRegionScans(identity))
								result.Add(r);
						}
					}
				}
			}
			return result;
		}
	}
}
