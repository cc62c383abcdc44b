/*
 * Shows a tip window over the grid cell under the mouse when that cell's display text does not fit
 * inside it. ShowTooltip either updates at once or starts a timer whose single tick runs the
 * update. UpdateTooltip gets the text, drops the cases where no tip is wanted, measures the text
 * through MeasureTextSize and places the window in screen coordinates. lastCell, the delay and the
 * timer are shared between these calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Util.Win;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.Rendering;
using C1.Win.FlexGrid.Util;
using C1.Win.FlexGrid.Util.BaseControls;
using C1.Win.FlexGrid.Util.Styles;

internal class CellTooltip : ScrollTipWindow
{
	C1FlexGridBase grid;
	/// <summary>
	/// Holds the column in X and the row in Y.
	/// </summary>
	Point lastCell;
	int delay;

	static char[] lineBreakChars = new char[] {'\n','\r'};

	public CellTooltip(C1FlexGridBase owner)
	{
		grid = owner;
		// The grid keeps this handler after the tip is disposed, so the IsDisposed check guards
		// it.
		grid.LostFocus += delegate(object s, EventArgs e) 
		{
			if (!IsDisposed)
				Visible = false;
		};

		BackColor = SystemColors.Info;
		ForeColor = SystemColors.InfoText;
		label.TextAlign = ContentAlignment.MiddleLeft;
		label.UseMnemonic = false;
	}

	private void UpdateTooltip()
	{
		label.UseCompatibleTextRendering = grid.UseCompatibleTextRendering;
		HitTestInfo hitInfo = grid.HitTest();
		int r = hitInfo.Row, c = hitInfo.Column;
		// A negative row or column means no cell was hit; a held mouse button or an open editor
		// also suppresses the tip.
		if (r < 0 || c < 0 || MouseButtons != MouseButtons.None || grid.Editor != null)
		{
			Visible = false;
			return;
		}
		if (!grid.CanFocus)
		{
			Visible = false;
			return;
		}
		// With no delay, moving within an already shown cell skips re-layout; with a delay the tip
		// is rebuilt.
		if (r == lastCell.Y && c == lastCell.X && Visible && Delay <= 0)
			return;
		
		lastCell = new Point(c, r);

		if (grid.GetCellCheck(r, c) != CheckEnum.None)
		{
			Visible = false;
			return;
		}

		string displayText = string.Empty;
		// Raises OwnerDrawCell with an empty rectangle only to let handlers replace the text; the
		// tip shows e.Text.
		if (grid.DrawMode == DrawModeEnum.OwnerDraw || grid.GetRenderer() != null)
		{
			using (Graphics g = grid.CreateGraphics())
			{
				Image img = null;
				CheckEnum checkState;
				displayText = grid.GetDataDisplay(r, c, out img, out checkState);
				CellStyle style = new CellStyle(grid.ResolveCellStyle(r, c));
				C1.Win.FlexGrid.OwnerDrawCellEventArgs e = new C1.Win.FlexGrid.OwnerDrawCellEventArgs(
					grid, g, r, c, style, Rectangle.Empty,
					displayText, img, DrawColorMode.Color);
				grid.RaiseOwnerDrawCell(e);
				displayText = e.Text;
			}
		}
		else
			displayText = grid.GetDataDisplay(r, c);

		if (displayText.Length == 0)
		{
			Visible = false;
			return;
		}

		Rectangle rc = grid.GetCellRect(r, c, false);

		CellStyle cs = grid.GetCellStyleDisplay(r, c);
		if (cs.TextDirection != TextDirectionEnum.Horizontal)
		{
			Visible = false;
			return;
		}
		// Keeps only the vertical part of the cell alignment; the horizontal side follows the
		// layout direction, so RightCenter gives MiddleLeft in a left-to-right grid.
		switch (cs.TextAlign)
		{
			case TextAlignEnum.LeftBottom:
			case TextAlignEnum.CenterBottom:
			case TextAlignEnum.RightBottom:
			case TextAlignEnum.GeneralBottom:
				label.TextAlign = grid.IsRightToLeftLayout ? ContentAlignment.BottomRight : ContentAlignment.BottomLeft;
				break;
			case TextAlignEnum.LeftCenter:
			case TextAlignEnum.CenterCenter:
			case TextAlignEnum.RightCenter:
			case TextAlignEnum.GeneralCenter:
				label.TextAlign = grid.IsRightToLeftLayout ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
				break;
			default:
				label.TextAlign = grid.IsRightToLeftLayout ? ContentAlignment.TopRight : ContentAlignment.TopLeft;
				break;
		}
		Font = cs.Font;

		label.Text = displayText;
		// If the wrapped text fits the cell height, nothing is cut off, so no tip is shown.
		if (cs.WordWrap)
		{
			using (Graphics g = base.CreateGraphics())
			{
				Style st = cs._style;
				int h = st.MeasureRowText(g, rc.Width, displayText);
				if (rc.Height >= h)
				{
					Visible = false;
					return;
				}
			}
		}

		rc = cs.GetContentRectangle(rc);
		int treeIndentWidth = grid.Tree.GetIndentWidth(r, c);
		// The indent applies only when the content starts within 12 pixels of the displayed cell
		// edge; for example, an indent of 16 moves X right by 16 and cuts 16 from the width, while
		// a right-to-left grid only loses the width.
		if (treeIndentWidth > 0 && rc.Width > 12)
		{
			Rectangle r2 = grid.GetCellRectDisplay(r, c, false, false);
			if (rc.X - r2.X < 12)
			{
				rc = cs._style.GetTextBounds(rc, null, null);
				if (!grid.IsRightToLeftLayout)
					rc.X += treeIndentWidth;
				rc.Width -= treeIndentWidth;
			}
		}

		Size sz = MeasureTextSize(rc, cs, r, c);
		// Allows two pixels of height slack before a tip is thought needed.
		if (sz.Width <= rc.Width && sz.Height <= rc.Height + 2)
		{
			Visible = false;
			return;
		}

		// Grows to the left in right-to-left layout: a 50-wide cell with 80-wide text moves X left
		// by 30, so the right edge stays put.
		if (grid.IsRightToLeftLayout && sz.Width > rc.Width)
			rc.X -= sz.Width - rc.Width;
		rc.Width = Math.Max(rc.Width, sz.Width);
		rc.Height = Math.Max(rc.Height, sz.Height);

		Control topControl = grid.TopLevelControl;
		if (topControl != null)
			rc = grid.RectangleToScreen(rc);

		label.Size = rc.Size;
		// The label keeps the unpadded size, so the window is one pixel larger than it on every
		// side.
		rc.Inflate(1, 1);
		Bounds = rc;

		Form f = topControl as Form;
		if (f != null && f.IsHandleCreated)
			Win32.SetWindowLong(Handle, Win32.GWL_HWNDPARENT, f.Handle);

		base.ShowTip();
	}

	public Size MeasureTextSize(Rectangle bounds, CellStyle style, int row, int col)
	{
		// The result is clipped to the grid client area and is at least one text line (minus two
		// pixels) high.
		bounds.Intersect(grid.ClientRectangle);
		using (Graphics g = base.CreateGraphics())
		{
			Style st = style._style;
			int fh = st.MeasureRowText(g, 32000, "a");
			fh -= 2;
			if (bounds.Height < fh)
				bounds.Height = fh;

			bool needsAdjust = false;

			string s = label.Text;
			if (style.WordWrap && bounds.Height > fh)
			{
				needsAdjust = true;
				int h2 = st.MeasureRowText(g, bounds.Width, s);
				if (h2 > bounds.Height + 2)
				{
					// Tries a 600-pixel width; if that is shorter, it narrows in steps of 10 until
					// the height grows, keeping the last width that held and the taller measured
					// height.
					int h3 = st.MeasureRowText(g, 600, s);
					if (h3 >= h2)
						bounds.Height = h2;
					else
					{
						bounds.Height = h3;
						bounds.Width = 600;
						while (bounds.Width > 10)
						{
							h3 = st.MeasureRowText(g, bounds.Width - 10, s);
							if (h3 > bounds.Height)
							{
								bounds.Height = h3;
								break;
							}
							bounds.Width -= 10;
						}
					}
				}
			}
			if (s.IndexOfAny(lineBreakChars) > -1)
			{
				Size sz;
				if (!label.UseCompatibleTextRendering)
					sz = TextRenderer.MeasureText(s, Font, bounds.Size, TextFormatFlags.WordBreak);
				else
					sz = Size.Ceiling(g.MeasureString(s, Font, bounds.Width));

				bounds.Height = Math.Max(bounds.Height, sz.Height);
				bounds.Width = Math.Max(bounds.Width, sz.Width);
				needsAdjust = true;
			}
			// Single-line text: autosizing the label reads its natural width, and AutoSize is
			// turned off again so the later size assignment holds.
			if (!needsAdjust)
			{
				label.AutoSize = true;
				bounds.Width = label.Width;
				label.AutoSize = false;
			}

			return bounds.Size;
		}
	}

	internal void ShowTooltip()
	{
		// With no delay (0 or less) the tip updates right away; otherwise the timer update waits.
		if (Delay <= 0)
			UpdateTooltip();
		else if (timer != null)
			timer.Start();
	}

	internal void HideTooltip()
	{
		if (timer != null)
			timer.Stop();
		HideTip();
		Visible = false;
	}

	Timer timer;

	/// <summary>
	/// Gets or sets the delay, in milliseconds, before tooltips show.
	/// </summary>
	public int Delay
	{
		get
		{
			return delay;
		}
		set
		{
			// A positive delay creates the timer once and sets its interval; zero or less unhooks
			// the handler and drops the timer.
			if (value != delay)
			{
				delay = value;
				if (delay > 0)
				{
					if (timer == null)
					{
						timer = new Timer();
						timer.Tick += new EventHandler(timer_Tick);
					}
					timer.Interval = delay;
				}
				else
				{
					if (timer != null)
					{
						timer.Tick -= new EventHandler(timer_Tick);
						timer = null;
					}
				}
			}
		}
	}

	private void timer_Tick(object sender, EventArgs e)
	{
		// Stopping first makes each ShowTooltip produce one update.
		timer.Stop();
		UpdateTooltip();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (timer != null)
			{
				timer.Tick -= new EventHandler(timer_Tick);
				timer.Dispose();
				timer = null;
			}
		}
		base.Dispose(disposing);
	}

}
