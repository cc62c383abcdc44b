/*
 * Carries mouse-down data in a cancellable form, built either by copying an existing
 * MouseEventArgs or from a button, a click count and the cursor's current position.
 */
namespace C1.Win.FlexGrid
{
	public class BeforeMouseDownEventArgs : System.EventArgs
	{
		public BeforeMouseDownEventArgs(System.Windows.Forms.MouseEventArgs e)
		{
			Button = e.Button;
			Clicks = e.Clicks;
			X = e.X;
			Y = e.Y;
			Delta = e.Delta;

			Cancel = false;
		}

		public BeforeMouseDownEventArgs(C1FlexGridBase view, System.Windows.Forms.MouseButtons buttons, int clicks)
		{
			Button = buttons;
			Clicks = clicks;

			// MousePosition is in screen coordinates, so it is converted to the view's client
			// coordinates to match the X and Y the first constructor copies.
			System.Drawing.Point pt = view.PointToClient(System.Windows.Forms.Control.MousePosition);
			X = pt.X;
			Y = pt.Y;
			Delta = 0;

			Cancel = false;
		}
		public System.Windows.Forms.MouseButtons Button { get; }
		public int Clicks { get; }
		public int X { get; }
		public int Y { get; }
		public int Delta { get; }
		public bool Cancel { get; set; }
	}
}
