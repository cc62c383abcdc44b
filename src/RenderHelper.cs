using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

/// <summary>
/// Draws grid parts with the current visual style when it is enabled and falls back to classic
/// ControlPaint drawing when it is not.
/// </summary>
internal static class RenderHelper
{
	/// <summary>
	/// A width of -1 marks the cached sizes as not yet measured; they are measured once and then
	/// reused, even after a theme change.
	/// </summary>
	private static Size _checkBoxGlyphSize = new Size(-1, -1);
	private static Size _treeGlyphSize = new Size(-1, -1);

	public static bool UseVisualStyles
	{
		get { return System.Windows.Forms.Application.RenderWithVisualStyles; }
	}
	// Gets the image with a checkbox glyph and the specified state of the glyph.
	//  - The state is pecified by the value of the glyph parameter.
	//  - If the visual style of the current theme is not enables, return null.
	// Used for drawing checkbox for the custom-rendering purpose
	public static Image CreateCheckBoxGlyph(C1.Win.FlexGrid.GlyphEnum glyph)
	{
		if (UseVisualStyles)
		{
			// Get the size of a checkbox glyph defined in the current theme
			//   Note: The size could be 0 depending on the settings of the system.
			if (_checkBoxGlyphSize.Width < 0)
			{
				// 13 by 13 is the default used before the theme is measured; the themed size then
				// replaces it.
				_checkBoxGlyphSize = new Size(13, 13);
				if (UseVisualStyles)
				{
					using (Bitmap bmp = new Bitmap(1, 1))
					{
						using (Graphics g = Graphics.FromImage(bmp))
						{
							_checkBoxGlyphSize = CheckBoxRenderer.GetGlyphSize(g, CheckBoxState.CheckedNormal);
						}
					}
				}
			}
			// The Bitmap constructor throws when the theme reports a zero width or height, as the
			// note above allows.
			Bitmap result = new Bitmap(_checkBoxGlyphSize.Width, _checkBoxGlyphSize.Height);
			using (Graphics gr = Graphics.FromImage(result))
			{
				// Any other glyph value returns a blank bitmap of the glyph size.
				switch (glyph)
				{
					case C1.Win.FlexGrid.GlyphEnum.Checked:         // Checked
						CheckBoxRenderer.DrawCheckBox(gr, Point.Empty, CheckBoxState.CheckedNormal);
						break;
					case C1.Win.FlexGrid.GlyphEnum.Unchecked:     // Unchecked
						CheckBoxRenderer.DrawCheckBox(gr, Point.Empty, CheckBoxState.UncheckedNormal);
						break;
					case C1.Win.FlexGrid.GlyphEnum.Grayed:     // Mixed
						CheckBoxRenderer.DrawCheckBox(gr, Point.Empty, CheckBoxState.MixedNormal);
						break;
				}
			}
			return result;
		}
		return null;
	}
	// Gets the image with a plus/minus button glyph and the specified state of the glyph.
	// - The state is pecified by the value of the glyph parameter.
	// - If the visual style of the current theme is not enables, return null.
	// Used for drawing plus/minus button for the custom-rendering purpose
	public static Image CreateTreeGlyph(C1.Win.FlexGrid.GlyphEnum glyph)
	{
		if (UseVisualStyles)
		{
			// Every glyph other than Collapsed draws the opened glyph.
			VisualStyleElement element = (glyph == C1.Win.FlexGrid.GlyphEnum.Collapsed) ?
					VisualStyleElement.TreeView.Glyph.Closed : VisualStyleElement.TreeView.Glyph.Opened;

			if (VisualStyleRenderer.IsElementDefined(element))
			{
				VisualStyleRenderer vr = new VisualStyleRenderer(element);
				Bitmap result;

				// One size is cached for both the opened and the closed glyph; it is measured from
				// whichever is drawn first.
				if (_treeGlyphSize.Width < 0)
				{
					using (Bitmap bmp = new Bitmap(1, 1))
					{
						using (Graphics graphics = Graphics.FromImage(bmp))
						{
							Size t = vr.GetPartSize(graphics, ThemeSizeType.True);
							_treeGlyphSize = new Size(t.Width, t.Height);
						}
					}
				}

				result = new Bitmap(_treeGlyphSize.Width, _treeGlyphSize.Height);

				using (Graphics gr = Graphics.FromImage(result))
				{
					Rectangle r = new Rectangle(Point.Empty, _treeGlyphSize);
					vr.DrawBackground(gr, r, r);
				}
				return result;
			}
		}
		return null;
	}

	// Draws a drop down button on the specified location.
	// - If the visual style is enabled, uses DrawDropDownButton method of the 
	//   ComboBoxRenderer to draw the arrow button.
	public static void DrawComboButton(Graphics g, Rectangle r, ButtonState buttonState)
	{
		if (UseVisualStyles && ComboBoxRenderer.IsSupported)
		{
			ComboBoxRenderer.DrawDropDownButton(g, r, ComboBoxState.Normal);
		}
		else
		{
			ControlPaint.DrawComboButton(g, r, buttonState);
		}
	}

	// Draws a push button on the specified location.
	// - If the visual style is enabled, uses DrawButton method of the ButtonRenderer
	//   to draw the button.
	public static void DrawPushButton(Graphics g, Rectangle r, ButtonState buttonState)
	{
		if (UseVisualStyles)
		{
			// The theme path always draws the default button state and ignores buttonState; the
			// combo button does the same.
			ButtonRenderer.DrawButton(g, r, PushButtonState.Default);
		}
		else
		{
			ControlPaint.DrawButton(g, r, buttonState);
		}
	}
	// Draws a header button on the specified location.
	// - If the visual style is active, uses the header item of the VisualStyleRenderer to draw the button;
	//   a negative state draws the item rotated.
	// - Otherwise, fills the background and draws a 3D border.
	public static void DrawHeaderItem(Graphics g, Rectangle r, Brush backgroundBrush,
			Border3DStyle border3DStyle, int state, bool rightToLeft, bool intersectRootPanel = false)
	{
		bool visualStyleAdjustment = false;
		// The sign of state is a flag: a negative value requests rotated drawing and its absolute
		// value is the state. 3 is pressed, 2 is hot, and anything else is normal.
		if (state < 0)
		{
			visualStyleAdjustment = true;
			state = -state;
		}

		// On Windows 8 and later the normal header gets an extra line drawn in the edge color.
		bool isModern = System.Environment.OSVersion.Version >= new System.Version(6, 2); // Windows 8 or later

		if (UseVisualStyles)
		{
			VisualStyleElement velement;

			if (state == 3)
			{
				velement = VisualStyleElement.Header.Item.Pressed;
			}
			else
			{
				velement = (state == 2) ?
					VisualStyleElement.Header.Item.Hot : VisualStyleElement.Header.Item.Normal;
			}

			if (VisualStyleRenderer.IsElementDefined(velement))
			{
				VisualStyleRenderer vr = new VisualStyleRenderer(velement);

				// draw rotated
				if (visualStyleAdjustment)
				{
					// The width and height are swapped so that the image fits r once it is rotated
					// by 90 degrees.
					using (Bitmap bmp = new Bitmap(r.Height, r.Width))
					{
						using (Graphics gr = Graphics.FromImage(bmp))
						{
							vr.DrawBackground(gr, new Rectangle(0, 0, bmp.Width, bmp.Height));
							if (velement == VisualStyleElement.Header.Item.Normal && isModern)
							{
								using (Pen pen = new Pen(vr.GetColor(ColorProperty.EdgeFillColor)))
								{
									gr.DrawLine(pen, new Point(0, bmp.Height - 1), new Point(bmp.Width - 2, bmp.Height - 1));
									if (intersectRootPanel)
									{
										gr.DrawLine(pen, new Point(0, 0), new Point(0, bmp.Height - 1));
									}
								}
							}
						}
						// The rotation direction is mirrored for right-to-left layout.
						bmp.RotateFlip(rightToLeft ? RotateFlipType.Rotate270FlipX : RotateFlipType.Rotate90FlipX);
						g.DrawImage(bmp, r.Location);
					}
				}
				// do not rotate
				else
				{
					vr.DrawBackground(g, r, Rectangle.Truncate(g.ClipBounds));

					if (velement == VisualStyleElement.Header.Item.Normal && isModern)
					{
						using (Pen pen = new Pen(vr.GetColor(ColorProperty.EdgeFillColor)))
						{
							g.DrawLine(pen, new Point(r.X, r.Y + r.Height - 1), new Point(r.X + r.Width - 2, r.Y + r.Height - 1));
							if (intersectRootPanel)
							{
								g.DrawLine(pen, new Point(r.X, r.Y), new Point(r.X + r.Width - 2, r.Y));
							}
						}
					}
				}
			}

		}
		else
		{
			if (backgroundBrush != null)
			{
				g.FillRectangle(backgroundBrush, r);
			}
			// Adjust and 0 both mean that no border is drawn.
			if (border3DStyle != Border3DStyle.Adjust && border3DStyle != 0)
			{
				C1.Util.Win.Win32.DrawBorder3D(g, r, border3DStyle);
			}
		}
	}
	public static void DrawTextBoxBorder(Graphics g, Rectangle r, bool enabled)
	{
		if (UseVisualStyles)
		{
			VisualStyleElement velement =
				(enabled) ? VisualStyleElement.TextBox.TextEdit.Normal : VisualStyleElement.TextBox.TextEdit.Disabled;

			if (VisualStyleRenderer.IsElementDefined(velement))
			{
				VisualStyleRenderer vr = new VisualStyleRenderer(velement);
				Color vsBorderColor = vr.GetColor(ColorProperty.BorderColor);
				ControlPaint.DrawBorder(g, r, vsBorderColor, ButtonBorderStyle.Solid);
			}

		}
		else
		{
			ControlPaint.DrawBorder(g, r, SystemColors.WindowFrame, ButtonBorderStyle.Solid);
		}
	}
}
