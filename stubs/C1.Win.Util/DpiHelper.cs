// Stand-in for the maker's WinForms helper library (C1.Win.Util): sizes of system elements scaled
// to the resolution of a device.
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.Util
{
    /// <summary>
    /// Scales system sizes, given for 96 dpi, to a device resolution.
    /// </summary>
    public static class DpiHelper
    {
        /// <summary>
        /// Gets the size of a window border at the given resolution (dots per inch).
        /// </summary>
        public static Size GetBorderSize(int dpi)
        {
            Size size = SystemInformation.BorderSize;
            return new Size(Scale(size.Width, dpi), Scale(size.Height, dpi));
        }

        private static int Scale(int value, int dpi)
        {
            return (value * dpi + 48) / 96;
        }
    }
}
