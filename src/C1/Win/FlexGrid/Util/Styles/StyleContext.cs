using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace C1.Win.FlexGrid.Util.Styles
{
	/// <summary>
	/// Encapsulates drawing context for a grid.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class StyleContext : IDisposable
	{
		#region construction

		/// <summary>
		/// Creates a style context.
		/// </summary>
		public StyleContext()
		{
			_font				= Control.DefaultFont;
			_images				= new Dictionary<Image, Bitmap>();
			Initialize(StringFormat.GenericDefault);
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~StyleContext()
		{
			Dispose(false);
		}
		#endregion

		#region IDisposable Members and Related
		/// <summary>
		/// Disposes any resources held by this object.
		/// </summary>
		/// <remarks>
		/// If an object's Dispose method is called, data is disposed and objects are ready for garbage collection.
		/// </remarks>
        public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes any resources held by this object.
		/// </summary>
		/// <remarks>
		/// If an object's Dispose method is called, data is disposed and objects are ready for garbage collection.
		/// </remarks>
		protected virtual void Dispose(bool disposing)
		{
			// Safe to call more than once. The finalizer path only sets the flag, and format and
			// bitmaps are released only when disposing is true.
			if (_isDisposed) 
                return;

			if( disposing )
			{
				if (format != null)
				{
					format.Dispose();
				}
				DisposeBitmaps();
			}
			_isDisposed = true;
		}
		#endregion

		#region construction

		/// <summary>
		/// Creates a style context.
		/// </summary>
		internal StyleContext(StringFormat stringFormat)
		{
			_font				= Control.DefaultFont;
			_images				= new Dictionary<Image, Bitmap>();
			Initialize(stringFormat);
		}

		internal void Initialize(StringFormat stringFormat)
		{
			// format is a copy, so the caller's StringFormat is never modified.
			format = new StringFormat(stringFormat);
			// Eight tab stops, 40 units apart.
			format.SetTabStops(0f, new [] { 40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f });
			// Style names are matched with invariant-culture, case-insensitive comparison.
			styles = new Hashtable(StringComparer.InvariantCultureIgnoreCase);
			baseStyle = new Style(this, "Base", (Style)null);
			ApplyDefaultAttributes();
		}
		/// <summary>
		/// One grayscale bitmap is cached per source Image instance. The context owns these bitmaps
		/// until DisposeBitmaps or Dispose(true), so callers must not dispose them.
		/// </summary>
		private Bitmap GetGrayscaleImage(Image img)
		{
			if (!_images.ContainsKey(img))
			{
				_images.Add(img, ImagePainter.ToGrayscaleBitmap(img));
			}
			return _images[img];
		}

		#endregion

		#region global style definitions

		internal event StyleChangedHandler StyleChanged;

		internal bool UseGdi
		{
			get { return useGdi; }
			set
			{
				// notify styles and grids
				if (useGdi != value)
				{
					// A change raises StyleChanged with a null style, which means a generic
					// change.
					useGdi = value;
					NotifyStyleChanged(null); // generic
				}
			}
		}
		internal void SetFillBrush(Brush value)
		{
			fillBrush = value;
		}

		internal Brush GetFillBrush()
		{
			return fillBrush;
		}

		internal void ApplyDefaultAttributes()
		{
			// set up default attributes for base style
			baseStyle.SetAttribute("BackColor", SystemBrushes.Window, false);
			baseStyle.SetAttribute("ForeColor", SystemBrushes.WindowText, false);
			baseStyle.SetAttribute("SearchBackColor", Brushes.Yellow, false);
			baseStyle.SetAttribute("Opaque", true, false);
			baseStyle.SetAttribute("Trimming", StringTrimming.None, false);
			baseStyle.SetAttribute("Wrap", true, false);
			baseStyle.SetAttribute("Margins", new Margins(0, 0, 0, 0), false);
			baseStyle.SetAttribute("Padding", new Margins(0, 0, 0, 0), false);
			baseStyle.SetAttribute("Border", new BorderPainter(), false);
			baseStyle.SetAttribute("AlignHorz", CellHorzAlignment.Auto, false);
			baseStyle.SetAttribute("AlignVert", CellVertAlignment.Top, false);
			baseStyle.SetAttribute("TextEffect", TextEffect.None, false);
			baseStyle.SetAttribute("AlignImage", ImageAlignment.MiddleLeft, false);
			baseStyle.SetAttribute("Spacing", 2, false);
			baseStyle.SetAttribute("Display", DisplayMode.Both, false);
			baseStyle.SetAttribute("Direction", LineBreakMode.Default, false);
			baseStyle.SetAttribute("BackImage", null, false);
			baseStyle.SetAttribute("BackImageLayout", ImageAlignment.None, false);
		}

		internal Font Font
		{
			// font for measuring, drawing, etc.
			get { return _font; }
			set { _font = value; }
		}
		#endregion

		#region public style methods

		internal void NotifyStyleChanged(Style s)
		{
			StyleChangedEventArgs e = new StyleChangedEventArgs(s);
			OnStyleChanged(e);
		}

		internal void OnStyleChanged(StyleChangedEventArgs e)
		{
			if (StyleChanged != null)
				StyleChanged(this, e);
		}

		internal Style CreateStyle(string name, Style parent)
		{
			// A null name gets a random "{hex}" name not yet in the table.
			if (name == null) name = UniqueStyleName();
			Style result = new Style(this, name, parent);
			// Hashtable.Add throws for a name already present, in any letter case.
			styles.Add(name, result);
			return result;
		}
		internal Style CreateStyleFromParentName(string name, string parentName)
		{
			return CreateStyle(name, FindStyle(parentName));
		}

		internal Style CreateStyleNamed(string name)
		{
			return CreateStyle(name, null);
		}

		/// <summary>
		/// Creates a new style and adds it to the style context.
		/// </summary>
		/// <returns>Reference to a new <see cref="C1.Win.FlexGrid.Util.Styles.Style"/> object.</returns>
		public Style AddStyle()
		{
			return CreateStyle(null, null);
		}
	
		/// <summary>
		/// Removes given style from the style context.
		/// </summary>
		/// <param name="name">Style name.</param>
		public void RemoveStyle(string name)
		{
			// FindStyle throws ArgumentException for an unknown name, so this overload throws for
			// it too.
			RemoveStyle(FindStyle(name));
		}

		/// <summary>
		/// Removes given style from the style context.
		/// </summary>
		/// <param name="s">Style to remove.</param>
		public void RemoveStyle(Style s)
		{
			// Children of the removed style are moved to its parent before removal, so no style
			// keeps a parent outside the table.
			Style parent = s.GetParent();
			foreach (Style style in GetStyleValues())
			{
				if (style.GetParent() == s)
				{
					style.AssignParent(parent);
				}
			}
			styles.Remove(s.GetName());
			NotifyStyleChanged(null);
		}

		internal bool RenameStyle(Style s, string newName)
		{
			// Names compare case-insensitively, so renaming to a case variant of the style's own
			// name succeeds. A name held by another style returns false and changes nothing.
			Style style = (Style) styles[newName];
			if (style != null && style != s)
			{
				// another style already uses the new name
				return false;
			}
			styles.Remove(s.GetName());
			styles.Add(newName, s);
			return true;
		}

		internal void ClearStyles()
		{
			styles.Clear();
			NotifyStyleChanged((Style) null);
		}

		internal int GetStyleCount()
		{
			return styles.Count;
		}

		internal Style GetBaseStyle()
		{
			return baseStyle;
		}

		internal Style FindStyle(string name)
		{
			if (styles[name] == null)
			{
				throw new ArgumentException(RuntimeStrings.Errors.StyleNotDefined, name);		
			}
			return (Style) styles[name];
		}

		internal bool ContainsStyle(string name)
		{
			return styles.Contains(name);
		}

		internal ICollection GetStyleValues()
		{
			return styles.Values;
		}

		internal bool RightToLeft
		{
			get { return _RTL; }
			set { _RTL = value; }
		}

		internal bool Transposed
		{
			get { return _transposed; }
			set { _transposed = value; }
		}

        /// <summary>
        /// Clears the image cache.
        /// </summary>
		internal void DisposeBitmaps()
		{
			_images.Values.ToList().ForEach(x => x?.Dispose());
            _images.Clear();
		}
		#endregion

		#region drawing

		// draw the style at the specified rectangle
		internal void DrawCell(Style s, Graphics gr, Rectangle r, string value, IList<CharacterRange> ranges, Image img, BorderDefaults what, Sparkline sparkline, bool inClipboard = false, DrawColorMode colorMode = DrawColorMode.Color, Image backgroundImage = null)
		{
			// background
			if ((what & BorderDefaults.Background) != 0)
			{
				if ((bool)s.GetAttribute("Opaque"))
				{
					Brush brush = (Brush)s.GetAttribute("BackColor");

					if (colorMode == DrawColorMode.Grayscale)
					{
						brush = ImagePainter.ToGrayscale(brush);
					}

					// No fill happens when the style's brush is the same instance set through
					// SetFillBrush.
					if (brush != fillBrush)
						gr.FillRectangle(brush, r);

					// Only the grayscale brush made by ToGrayscale is disposed. The style's own
					// brush is left alone.
					if( colorMode == DrawColorMode.Grayscale )
						brush.Dispose();
				}
			}

			// take margins out of the picture
			Margins m = (Margins)s.GetAttribute("Margins");
			// Margins lie outside the border. The border is drawn on the margin-stripped rectangle
			// and the content goes inside the border.
			r = InnerRect(r, m, _RTL);

			BorderPainter border = (BorderPainter)s.GetAttribute("Border");
			if ((what & BorderDefaults.Border) != 0)
			{
				border.DrawBorder(gr, r, _RTL, _transposed, inClipboard, colorMode);
			}

			r = border.GetInnerRect(r, _RTL);
			
			// A dirty style gets its back image painted even when Background is not requested.
			// IsDirty is then cleared, so that happens once per change.
			if ( ( what & BorderDefaults.Background ) != 0 || s.IsDirty )
			{
				ImageAlignment backImageLayout = (ImageAlignment)s.GetAttribute("BackImageLayout");
				if( backImageLayout != ImageAlignment.None )
				{
					Image backImage = (Image)s.GetAttribute("BackImage");
					if (backImage != null)
					{
						if (backImage.Width > 1 || backImage.Height > 1)  // not an empty backImage
						{
							if( colorMode == DrawColorMode.Grayscale )
								backImage = GetGrayscaleImage(backImage);

							ImagePainter.PaintImage(s, gr, r, backImage, backImageLayout, _RTL);
						}
					}
				}
				s.IsDirty = false;
			}

			// content area, margins and borders stripped
			if ((what & BorderDefaults.Content) != 0)
			{
				// padding applies only to the content
				Margins p = (Margins)s.GetAttribute("Padding");
				r = InnerRect(r, p, _RTL);

				if (sparkline == null)
				{
					DrawContent(s, gr, r, value, ranges, img, colorMode, backgroundImage);
				}
				else 
				{
					sparkline.Draw(gr, r, colorMode);
				}
			}
		}

		// measure (used when computing contents size)

		// returns: width required by the content plus margins, borders and padding
		internal int MeasureWidth(Style s, Graphics gr, bool wild, string value, Image img)
		{
			// apply margins, borders and padding to an empty rectangle
			// to figure out the excess width they take
			Rectangle r = Rectangle.Empty;
			// Starting from an empty rectangle, the margin and border insets drive Width negative,
			// so negating it gives the horizontal overhead. For example, margins 2+2, border 1+1
			// and padding 3+3 leave Width -12, so deltaWidth starts at 12.
			r = GetInnerBounds(s, r);
			// apply padding
			Margins p = (Margins)s.GetAttribute("Padding");
			r = InnerRect(r, p, _RTL);

			// figure the excess width due to the margins and borders
			int deltaWidth = 0 - r.Width;


			DisplayMode disp = (DisplayMode)s.GetAttribute("Display");
			switch (disp)
			{
				case DisplayMode.None:
					value = null;
					img = null;
					break;

				case DisplayMode.ImageOnly:
					value = null;
					break;

				case DisplayMode.TextOnly:
					img = null;
					break;
			}

			// Rotated text (Direction other than Default) needs its unrotated height as width.
			// MeasureTextHeight passes width -1, so that measure is unconstrained.
			int dwString = ((LineBreakMode)s.GetAttribute("Direction") == LineBreakMode.Default)
							? GetTextWidth(s, gr, wild, value)
							: MeasureTextHeight(s, gr, value); 

			deltaWidth += dwString;

			if (img != null)
			{
				ImageAlignment ai = (ImageAlignment)s.GetAttribute("AlignImage");
				if (disp == DisplayMode.Both &&
					(
						ImagePainter.IsLeft(ai, _RTL) ||
						ImagePainter.IsRight(ai, _RTL)
					)
				   )
				{
					// left or right placement
					// add in the string and image widths!
					deltaWidth += img.Width + (int)s.GetAttribute("Spacing");
				}
				else if (img.Width > dwString)
				{
					// other placements
					// add in the excess, if necessary
					deltaWidth += img.Width - dwString;
				}
			}

			return deltaWidth;
		}

		internal int MeasureHeight(Style s, Graphics gr, int width, string value, Image img)
		{
			int am;
			return MeasureHeightWithLimit(s, gr, width, value, img, false, out am);
		}

		
		// measure the content in constrained box
		// returns height of content that was supposed to fit in the passed width
		internal int MeasureHeightWithLimit(Style s, Graphics gr, int width, string value, Image img, bool rightSideAlignment, out int maxAdvance)
		{
			maxAdvance = 0;
			// apply margins, borders and padding to figure out the excess height they take
			Rectangle r = new Rectangle(0, 0, width, 0);
			
			// Same trick for height. Width is also reduced, so text is measured in what is left: a
			// width of 100 with 12 of overhead leaves 88.
			r = GetInnerBounds(s, r);
		
			// subtract padding
			Margins p = (Margins)s.GetAttribute("Padding");
			r = InnerRect(r, p, _RTL);

			// figure the excess height due to the margins and borders
			int deltaHeight = 0 - r.Height;

			// determine if there's an image that would eat into
			// the required space and adjust accordingly!
			width = r.Width;

			DisplayMode disp = (DisplayMode)s.GetAttribute("Display");
			switch (disp)
			{
				case DisplayMode.ImageOnly:
					value = null;
					break;

				case DisplayMode.TextOnly:
					img = null;
					break;

				case DisplayMode.None:
					img = null;
					value = null;
					break;
			}
		
			int imgHeight = 0;

			int spacing = (int)s.GetAttribute("Spacing");
			ImageAlignment ai = (ImageAlignment)s.GetAttribute("AlignImage");
			if (img != null)
			{
				imgHeight = img.Height;

				// For left or right image placement, the image and spacing come out of the text
				// width. For example, 88 - (16 + 2) leaves 70 for wrapping.
				if (disp == DisplayMode.Both &&
					(
						ImagePainter.IsLeft( ai, _RTL ) ||
						ImagePainter.IsRight( ai, _RTL )
					)
					)
				{
					// left or right placement
					// subtract out the image width from the available width
					width -= img.Width + spacing;
				}
			}

			// get the string height
			int strHeight = ((LineBreakMode)s.GetAttribute("Direction") == LineBreakMode.Default)
								? MeasureTextHeightInternal(s, gr, width, value, rightSideAlignment, out maxAdvance) // width, wrapped string
								: MeasureTextWidth(s, gr, false, value, rightSideAlignment, out maxAdvance); // rotated string

			// For top or bottom placement, image, spacing and text heights are stacked, but only
			// when both image and text have a height.
			if (disp == DisplayMode.Both && 
				(
					ImagePainter.IsTop(ai) || 
					ImagePainter.IsBottom(ai)
				)
			   )
			{
				// top or bottom placement
				// add both image and string heights
				if (imgHeight > 0 && strHeight > 0)
					deltaHeight += imgHeight + spacing + strHeight;
				else
					deltaHeight += System.Math.Max(imgHeight, strHeight);
			}
			else
			{
				// image isn't causing extra room
				deltaHeight += System.Math.Max(imgHeight, strHeight);
			}

			return deltaHeight;
		}

		// given a rectangle, a style, return the rectangle after applying all the metrics of style
		// i.e. margins and borders are deflated in the passed rectangle
		// Note: padding is not applied here - must be done separately when necessary
		internal Rectangle GetInnerBounds(Style s, Rectangle r)
		{
			
			// margins
			Margins m = (Margins)s.GetAttribute("Margins");
			r = InnerRect(r, m, _RTL);

			// borders
			BorderPainter b = (BorderPainter)s.GetAttribute("Border");
			r = InnerRect(r, b.GetMargins(), _RTL);

			return r;
		}

		internal int GetTextWidth(Style s, Graphics gr, bool wild, string value)
		{
			int am;
			return MeasureTextWidth(s, gr, wild, value, false, out am);
		}

		// measures the string of a cell and returns the required width
		internal int MeasureTextWidth(Style s, Graphics gr, bool wild, string value, bool lastChar, out int maxAdvance)
		{
			maxAdvance = 0;
			if (string.IsNullOrEmpty(value))
				return 0;

			// Text is capped at 32000 characters. DrawText applies the same cap, so measured and
			// drawn text match.
			if (value.Length > 32000)
				value = value.Substring(0, 32000);

			Font font = (Font)s.GetAttribute("Font");
			LineBreakMode direction = (LineBreakMode)s.GetAttribute("Direction");

			// Only when neither wild nor lastChar is set and HasZeroWidthChars reports true is the
			// width taken from TextRenderer; maxAdvance then stays 0.
			if(!wild && !lastChar && ImagePainter.HasZeroWidthChars(value, direction, useGdi))
			{
				var size = TextRenderer.MeasureText(gr, value, font);
				return size.Width;
			}

			try
			{
				// Measures the bounds of the final character in an unbounded layout. maxAdvance is
				// its right edge and the result is its bottom plus one.
				if (lastChar)
				{
					CharacterRange[] @rng = { new CharacterRange(value.Length - 1, 1) };

					RectangleF layoutRect = new RectangleF(0, 0, float.MaxValue, float.MaxValue);
					ApplyStringFormat(s, value, false);
					// Works on a clone so the LineAlignment and vertical flags set here never
					// reach the shared format used for drawing.
					using (StringFormat format = (StringFormat)this.format.Clone())
					{
						format.LineAlignment = StringAlignment.Near;
						if (direction != LineBreakMode.Default)
						{
							format.FormatFlags |= StringFormatFlags.DirectionVertical;
							format.FormatFlags &= ~StringFormatFlags.NoWrap;
						}
						format.SetMeasurableCharacterRanges(rng);
						RectangleF rmax = gr.MeasureCharacterRanges(value, font, layoutRect, format)[0].GetBounds(gr);

						maxAdvance = (int)rmax.Right;
						return (int)rmax.Bottom + 1;
					}
				}
				// The +1 covers the truncation of the float width, so 47.6 becomes 47 + 1 = 48.
				return (int) gr.MeasureString(value, font).Width + 1;
			}
			catch
			{
				// Any exception while measuring yields a fixed width of 2000 instead of
				// propagating.
				return 2000;
			}
		}

		internal int MeasureTextHeight(Style s, Graphics gr, string value)
		{
			return MeasureTextHeightForWidth(s, gr, -1, value);
		}

		internal int MeasureTextHeightForWidth(Style s, Graphics gr, int width, string value)
		{
			int ad;
			return MeasureTextHeightInternal(s, gr, width, value, false, out ad);
		}

		internal int MeasureTextHeightInternal(Style s, Graphics gr, int width, string value, bool lastChar, out int maxAdvance)
		{
			maxAdvance = 0;
			if (string.IsNullOrEmpty(value))
				return 0;

			if (value.Length > 32000)
				value = value.Substring(0, 32000);

			Font font = (Font)s.GetAttribute("Font");
			LineBreakMode direction = (LineBreakMode)s.GetAttribute("Direction");

			// Width -1 means unconstrained. Any width of 0 or more is measured wrapped.
			bool wrap = width > -1;

			if (!lastChar && ImagePainter.HasZeroWidthChars(value, direction, useGdi))
			{
				if (!wrap)
				{
					Size size = TextRenderer.MeasureText(gr, value, font);
					return size.Height;
				}
				
				Size sizeConstraint = new Size(width, 0);

				TextFormatFlags flags = GetTextFormatFlags(s, value);

				Size sWrap = TextRenderer.MeasureText(gr, value, font, sizeConstraint, flags);

				return sWrap.Height;
			}

			try
			{
				if (!wrap)
				{
					SizeF aSize = gr.MeasureString(value, font);
					return ((int)aSize.Height + 1);
				}
				
				ApplyStringFormat(s, value, false);

				if (lastChar)
				{
					using (StringFormat listFormat = (StringFormat)format.Clone())
					{
						listFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

						string trimmedValue = value.TrimStart();

						// DirectionRightToLeft is kept only when the first non-whitespace
						// character passes IsTextRightToLeft. An all-whitespace value clears it.
						if (trimmedValue.Length <= 0 || !IsTextRightToLeft(trimmedValue[0]))
						{
							listFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
						}

						listFormat.LineAlignment = StringAlignment.Near;

						CharacterRange[] characterRange;
						RectangleF layoutRect, rectangleF;
						// With NoWrap the last line starts after the final "\n", so the measured
						// range is that line's first character. If "\n" is the last character, the
						// range is the last character. Without any "\n", the range is the first
						// character after leading '\r' is trimmed. For example, "ab\ncd" gives ix
						// 2, nix 3 and range (3,1).
						if ((listFormat.FormatFlags & StringFormatFlags.NoWrap) == StringFormatFlags.NoWrap)
						{
							int ix = value.LastIndexOf("\n");
							if (ix >= 0)
							{
								int nix = ix + "\n".Length;

								if (nix < value.Length)
								{
									characterRange = new CharacterRange[] { new CharacterRange(nix, 1) };
								}
								else
								{
									characterRange = new CharacterRange[] { new CharacterRange(value.Length - 1, 1) };
								}
							}
							else
							{
								characterRange = new CharacterRange[] { new CharacterRange(0, 1) };
								value = value.TrimStart('\r');
							}
						}
						else
						{
							if (value.Contains("\t") && listFormat.GetTabStops(out float _).Length == 0)
							{
								throw new Exception("StringFormat did not set TabStops");
							}
							// In the wrapping case, trailing '\r' and spaces are trimmed so the
							// range lands on the last visible character. For example, "abc  \r"
							// becomes "abc" with range (2,1).
							value = value.TrimEnd('\r', ' ');
							characterRange = new CharacterRange[] { new CharacterRange(value.Length - 1, 1) };
						}

						// If trimming left nothing, the height is 0 and no range at index -1 is
						// built.
						if (value.Length == 0)
						{
							return 0;
						}

						layoutRect = new RectangleF(0, 0, width, float.MaxValue);

						listFormat.SetMeasurableCharacterRanges(characterRange);

						rectangleF = gr.MeasureCharacterRanges(value, font, layoutRect, listFormat)[0].GetBounds(gr);
						maxAdvance = (int)rectangleF.Right;
						return ((int)rectangleF.Bottom + 1);
					}
				}
				return ((int)gr.MeasureString(value, font, width, format).Height + 1);
			}
			catch
			{
				// Any exception while measuring yields a fixed height of 500 instead of
				// propagating.
				return 500;
			}
		}

		private static bool IsTextRightToLeft(char c)
		{
			if ((c >= 0x600 && c <= 0x6FF) ||
				(c >= 0x750 && c <= 0x77F) ||
				(c >= 0xFB50 && c <= 0xFDFF) ||
				(c >= 0xFE70 && c <= 0xFEFE))
			{
				return true;
			}

			return false;
		}

		// draws the content in given rectangle
		internal void DrawContent(Style style, Graphics g, Rectangle rect, string value, IList<CharacterRange> ranges, Image img, DrawColorMode colorMode = DrawColorMode.Color, Image backgroundImage = null)
		{
			// can't draw in empty area
			if (rect.Width <= 0 || rect.Height <= 0) return;

			DisplayMode disp = (DisplayMode)style.GetAttribute("Display");
			switch (disp)
			{
				case DisplayMode.ImageOnly:
					value = null;
					break;

				case DisplayMode.TextOnly:
					img = null;
					break;

				case DisplayMode.None:
					return;
			}

			// Draw Background image
			if (backgroundImage != null)
			{
				if (colorMode == DrawColorMode.Grayscale)
				{
					backgroundImage = GetGrayscaleImage(backgroundImage);
				}

				DrawImage(style, g, rect, backgroundImage);
			}
			
			// Calculate missing values
			bool imageExists = img != null;
			bool searchExists = value != null && value.Length > 0;

			// nothing to draw if empty value and null image
			if (imageExists || searchExists)
			{
				if (imageExists & colorMode == DrawColorMode.Grayscale)
				{
					img = GetGrayscaleImage(img);
				}
				// image without background image
				if (imageExists && backgroundImage == null)
				{
					DrawImage(style, g, rect, img);
				}

				// image over background image
				else if (imageExists && backgroundImage != null)
				{
					ImagePainter.DrawImageInCell(style, g, rect, img,
						(ImageAlignment)style.GetAttribute("AlignImage"), _RTL, backgroundImage);
				}

				// remove the image space from the rect
				if ((imageExists || backgroundImage != null) && searchExists && disp == DisplayMode.Both)
				{
					// the rect to draw the string in becomes the original rect
					// minus the space taken up by the image
					rect = ImagePainter.GetRemainingBounds(style, rect, img, _RTL, backgroundImage);
				}

				// Now draw the string into the "corrected" string rectangle
				if (searchExists)
				{
					DrawText(style, g, rect, value, ranges, colorMode);
				}
			}
		}

		internal void DrawImage(Style s, Graphics g, Rectangle r, Image img)
		{
			ImagePainter.PaintImage(s, g, r, img, (ImageAlignment)s.GetAttribute("AlignImage"), _RTL);
		}
		internal void DrawText( Style style, Graphics g, Rectangle rect, string value, IList<CharacterRange> ranges, DrawColorMode colorMode = DrawColorMode.Color)
		{
			if (value == null || value.Length == 0 || rect.Width <= 0 || rect.Height <= 0)
			{
				return;
			}
			
			if (value.Length > 32000)
				value = value.Substring(0, 32000);

			Font font = (Font)style.GetAttribute("Font");
			// brush is the style text forecolor
			Brush brush = (Brush)style.GetAttribute("ForeColor");
			// sb to use with search highlights
			Brush sb = (Brush)style.GetAttribute("SearchBackColor");

			if( colorMode == DrawColorMode.Grayscale )
			{
				brush = ImagePainter.ToGrayscale(brush);
				sb = ImagePainter.ToGrayscale(sb);
			}
			TextEffect textEffect = (TextEffect)style.GetAttribute("TextEffect");
			LineBreakMode direction = (LineBreakMode)style.GetAttribute("Direction");
			bool isPlainText = ImagePainter.HasZeroWidthChars(value, direction, useGdi);
			// This branch draws with TextRenderer and casts ForeColor and SearchBackColor to
			// SolidBrush. On this path both attributes must hold a SolidBrush.
			if(isPlainText)
			{
				Color fcolor = ((SolidBrush)brush).Color;
				Color scolor = ((SolidBrush)sb).Color;
				if (colorMode == DrawColorMode.Grayscale)
				{
					fcolor = ImagePainter.ToGray(fcolor);
					scolor = ImagePainter.ToGray(scolor);
				}
				var format = GetTextFormatFlags(style, value);
				switch (textEffect)
				{
					case TextEffect.None:
						break;
					default:
						int sgn = 0;
						switch (textEffect)
						{
							case TextEffect.Shadow:
								sgn = 1;
								break;
							default:
								sgn = -1;
								break;
						}

						Color sb1 = textEffect == TextEffect.Shadow ? ShadowBrush.Color : EmbossBrush.Color;
						if (colorMode == DrawColorMode.Grayscale)
						{
							sb1 = ImagePainter.ToGray(sb1);
						}
						// Shadow draws one pixel down-right and emboss one pixel up-left. The
						// offset is undone so the main text lands at the original position.
						rect.Offset(sgn, sgn);
						TextRenderer.DrawText(g, value, font, rect, sb1, format);
						rect.Offset(-sgn, -sgn);
						break;
				}
				C1.Win.Drawing.StringRendererGDI.HighlightSubstring(g, font, format, fcolor, rect, value, scolor, ranges);
				return;
			}
			// Checking if the rectangle is large enough to fit one line of some simple text like "A".
			var sizeF1 = g.MeasureString("A", font);
			// When the rectangle is no taller than one line of "A", wrap is passed as true, which
			// turns LineLimit off. GDI+ then still draws a clipped partial line instead of
			// nothing.
			bool wrap = (rect.Height <= sizeF1.Height);
			ApplyStringFormat(style, value, wrap);
			
			Matrix transform = null;
			System.Drawing.Drawing2D.GraphicsState state = null;
			SetTransform(g, rect, direction, value, out transform, out state);
			switch (textEffect)
			{
				case TextEffect.None:
					break;
				default:
					int sgn = 0;
					switch (textEffect)
					{
						case TextEffect.Shadow:
							sgn = 1;
							break;
						default:
							sgn = -1;
							break;
					}

					SolidBrush sb1 = textEffect == TextEffect.Shadow ? ShadowBrush : EmbossBrush;
					if( colorMode == DrawColorMode.Grayscale )
						sb1 = ImagePainter.CastBrush(sb1);
					rect.Offset(sgn, sgn);
					g.DrawString(value, font, sb1, rect, format);
					
					if( colorMode == DrawColorMode.Grayscale )
						sb1.Dispose();
					rect.Offset(-sgn, -sgn);
					break;
			}

			C1.Win.Drawing.StringRendererGDIPlus.HighlightSubstring(g, font, format, brush, rect, value, sb, ranges);
			if( colorMode == DrawColorMode.Grayscale )
			{
				brush.Dispose();
				sb.Dispose();
			}
			// A saved state exists only when SetTransform handled the Up direction. It must be
			// restored before the matrix is disposed.
			if (state != null)
			{
				g.Restore(state);
				transform.Dispose();
			}
			// format is shared by every cell, so the direction flags set for rotated text are
			// cleared before the next measure or draw.
			SetFormatFlags(StringFormatFlags.DirectionRightToLeft, false);
			SetFormatFlags(StringFormatFlags.DirectionVertical, false);
		}

		private void SetTransform(Graphics g, Rectangle r, LineBreakMode direction, string value, out Matrix transform, out System.Drawing.Drawing2D.GraphicsState state)
		{
			transform = null;
			state = null;

			if (direction != LineBreakMode.Default)
			{
				// Direction vertical works but direction up does not for the strings with East Asian text.
				bool containsAsianText = false;
				char[] charArray = value.ToCharArray();
				for (int i = 0; i < charArray.Length; i++)
				{
					char c = charArray[i];
					if ((c >= 0x3000 && c <= 0x303F) ||//CJK Symbols And Punctuation
						(c >= 0x3040 && c <= 0x309F) ||//HIRAGANA
						(c >= 0x30A0 && c <= 0x30FF) ||//KATAKANA
						(c >= 0xFF00 && c <= 0xFFEF) ||//Halfwidth And Fullwidth Forms
						(c >= 0x4E00 && c <= 0x9FFF))//CJK Unified Ideographs
					{
						containsAsianText = true;
						break;
					}
				}

				// Up with any character in the listed ranges is drawn as Down instead.
				if (containsAsianText && direction == LineBreakMode.Up)
				{
					direction = LineBreakMode.Down;
				}

				switch (direction)
				{
					case LineBreakMode.Up:
						// rotating counterclockwise for text (cell rotated clockwise).
						SetFormatFlags(StringFormatFlags.DirectionRightToLeft, true);
						SetFormatFlags(StringFormatFlags.DirectionVertical, true);

						// there's a transformation - create one and save the GDI+ state to be restored later
						state = g.Save();

						// create a matrix for GDI+ to apply at rendering time
						transform = new Matrix();
						// Up is drawn as vertical right-to-left text turned 180 degrees about the
						// rectangle center. Rectangle (10,20,40,100) turns about (30,70), and the
						// center uses integer division.
						transform.RotateAt(180f, new Point(r.X + r.Width / 2, r.Y + r.Height / 2));

						// apply the transformation before drawing rotated text
						g.Transform = transform;
						break;
					case LineBreakMode.Down:
						// rotate clockwise for text (cell rotated counterclockwise).
						SetFormatFlags(StringFormatFlags.DirectionRightToLeft, true);
						SetFormatFlags(StringFormatFlags.DirectionVertical, true);
						break;
				}
			}
		}

		internal Rectangle GetImageBounds(Style style, Rectangle cellRect, Image img, Image backImg = null)
		{
			ImageAlignment ai = (ImageAlignment)style.GetAttribute("AlignImage");

			return ImagePainter.GetImageBounds(style, cellRect, img, ai, _RTL, backImg);
		}

		// replaces a fully transparent black color with black
		static internal Color EnsureVisibleColor(Color clr)
		{
			// Only ARGB 0, fully transparent black, is replaced. Other transparent colors pass
			// through.
			if (clr.ToArgb() == 0) return Color.Black;

			return clr;
		}
		#endregion

		#region private 

		static internal SolidBrush ShadowBrush = new SolidBrush(Color.FromArgb(90, Color.Black));
		static internal SolidBrush EmbossBrush = new SolidBrush(Color.FromArgb(90, Color.White));

		string UniqueStyleName()
		{
			int pos = styles.Count;
			for (;;)
			{
				string name = "{" + _random.Next().ToString("x") + "}";
				if (!ContainsStyle(name)) return name;
				pos++;
			}
		}

		TextFormatFlags GetTextFormatFlags(Style style, string value)
		{
			return ImagePainter.GetTextFormatFlags(style, null, value, _RTL);
		}

		// set up the StringFormat object
		internal void ApplyStringFormat(Style s, string value, bool wrap)
		{
			// After disposal, format is disposed, so this and SetFormatFlags do nothing.
			if (_isDisposed) return;

			format.Trimming = (StringTrimming)s.GetAttribute("Trimming");
			bool w = (bool)s.GetAttribute("Wrap");
			SetFormatFlags(StringFormatFlags.NoWrap, !w);
			CellHorzAlignment ah = (CellHorzAlignment)s.GetAttribute("AlignHorz");
			switch (ah)
			{
				case CellHorzAlignment.Near:
				case CellHorzAlignment.Start:
					format.Alignment = StringAlignment.Near;
					break;
				case CellHorzAlignment.Far:
					format.Alignment = StringAlignment.Far;
					break;
				// Auto2 aligns Near in right-to-left mode. Otherwise numeric values go Far and the
				// rest Near.
				case CellHorzAlignment.Auto:
					format.Alignment = (_RTL)
						? StringAlignment.Near
						: (Types.IsNumeric(value))
							? StringAlignment.Far
							: StringAlignment.Near;
					break;
				case CellHorzAlignment.Center:
					format.Alignment = StringAlignment.Center;
					break;
			}

			// don't allow trailing spaces to be clipped when they appear for
			// right-aligned strings
			if (value.EndsWith(" ") && ah == CellHorzAlignment.Far)
			{
				SetFormatFlags(StringFormatFlags.MeasureTrailingSpaces, true);
			}
			else if ((format.FormatFlags & StringFormatFlags.MeasureTrailingSpaces) != 0)
			{
				SetFormatFlags(StringFormatFlags.MeasureTrailingSpaces, false);
			}

			if (wrap)
			{
				SetFormatFlags(StringFormatFlags.LineLimit, false);
				SetFormatFlags(StringFormatFlags.NoClip, false);
				format.LineAlignment = StringAlignment.Near;
			}
			else
			{
				SetFormatFlags(StringFormatFlags.LineLimit, true);
				// NoClip is set only when a trimming mode is active.
				SetFormatFlags(StringFormatFlags.NoClip, format.Trimming != StringTrimming.None);
				CellVertAlignment av = (CellVertAlignment)s.GetAttribute("AlignVert");
				// AlignVert values other than these three leave LineAlignment unchanged.
				switch (av)
				{
					case CellVertAlignment.Top:
						format.LineAlignment = StringAlignment.Near;
						break;
					case CellVertAlignment.Bottom:
						format.LineAlignment = StringAlignment.Far;
						break;
					case CellVertAlignment.Middle:
						format.LineAlignment = StringAlignment.Center;
						break;
				}
			}

			// don't flip numeric columns when inverting!!!
			if (_RTL && Types.IsNumeric(value))
			{
				SetFormatFlags(StringFormatFlags.DirectionRightToLeft, false);
				// but DO flip alignment...
				switch (format.Alignment)
				{
					case StringAlignment.Near:
						format.Alignment = StringAlignment.Far;
						break;
					case StringAlignment.Far:
						format.Alignment = StringAlignment.Near;
						break;
				}
			}
			else
			{
				SetFormatFlags(StringFormatFlags.DirectionRightToLeft, _RTL);
			}

			SetFormatFlags(StringFormatFlags.DirectionVertical, false);
		}

		private void SetFormatFlags( StringFormatFlags flags, bool onoff )
		{
			if (_isDisposed) return;
			format.FormatFlags = onoff ? format.FormatFlags | flags : format.FormatFlags & ~flags;
		}

		#endregion

		#region static inner rectangle method

		/// <summary>
		/// Returns a rectangle inset by a margin.
		/// </summary>
		/// <param name="r">Rectangle to inset.</param>
		/// <param name="m">Margins used to inset a rectangle.</param>
		/// <param name="rtl">Indicates if right-to-left mode is enabled.</param>
		/// <returns>A Rectangle.</returns>
		public static Rectangle InnerRect(Rectangle r, Margins m, bool rtl)
		{
			// In right-to-left mode X advances by the right margin, and width always shrinks by
			// both sides. For example, (0,0,100,20) with L2 R5 T1 B1 in right-to-left becomes
			// (5,1,93,18). Width and height may go negative.
			r.X     += rtl ? m.Right : m.Left;
			r.Y     += m.Top;
			r.Width -= m.Left + m.Right;
			r.Height -= m.Top + m.Bottom;
			return r;
		}
		#endregion

		#region StyleContext attributes

		internal Hashtable styles;

		 private bool _isDisposed;
				
		private Font _font;
		
		// internal style - user doesn't know about it
		internal Style baseStyle;
		internal StringFormat format;
		
		private bool _RTL;
		
		internal bool useGdi;
		internal Brush fillBrush;
		private bool _transposed;
		private Dictionary<Image, Bitmap> _images;
		private static Random _random = new Random();
		#endregion

	}
}
