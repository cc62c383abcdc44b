/// <summary>
/// Helpers for WinForms painting. DpiExtensions reports a control's DPI from Control.DeviceDpi;
/// once that property is found missing, it switches for good to the screen's DPI, measured once and
/// cached. ImagePainter places and draws cell images. GetImageBounds and GetRemainingBounds split a
/// cell rectangle between an image, an optional padding image and the remaining area, using the
/// style's Spacing and the alignment. PaintImage draws according to the alignment mode, with
/// DrawNineSlice for nine-slice images; GetTextFormatFlags maps the style's text settings to
/// TextFormatFlags; and the grayscale helpers return gray copies of brushes, pens, colors and
/// images.
/// </summary>
internal static class DpiExtensions
{
    internal static int GetDpi(this System.Windows.Forms.Control control)
    {
        // A null control gives 96 without touching either cache.
        if (control == null)
            return 96;
        if (!s_noDeviceDpi)
        {
            try
            {
                return ReadDeviceDpi(control);
            }
            catch (System.MissingMethodException)
            {
                // Control.DeviceDpi is missing from older WinForms (Mono): use the screen's DPI
                s_noDeviceDpi = true;
            }
        }
        // Zero means the screen DPI has not been measured yet. It is measured once from a Graphics
        // for window handle zero and rounded, so a DpiX of 120.0 gives 120.
        if (s_screenDpi == 0)
        {
            using (var g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
                s_screenDpi = (int)System.Math.Round(g.DpiX);
        }
        return s_screenDpi;
    }

    /// <summary>
    /// Set once DeviceDpi throws MissingMethodException and never cleared, so later calls go
    /// straight to the screen DPI.
    /// </summary>
    private static bool s_noDeviceDpi;
    /// <summary>
    /// Cached screen DPI, zero until first measured.
    /// </summary>
    private static int s_screenDpi;

    // kept apart so that a WinForms without DeviceDpi fails here, where GetDpi can catch it
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static int ReadDeviceDpi(System.Windows.Forms.Control control)
    {
        return control.DeviceDpi;
    }
}

/// <summary>
/// Apart from the zeroWidthChars table, every method works only on its arguments.
/// </summary>
internal static class ImagePainter
{
    /// <summary>
    /// Draw a 9-slice image
    /// </summary>
    public static void DrawNineSlice(System.Drawing.Graphics graphics,
        System.Drawing.Image image, System.Drawing.Rectangle destRect)
    {
        // When the destination is smaller than the image in both directions, the whole image is
        // scaled into it instead of being sliced.
        if (destRect.Width < image.Width && destRect.Height < image.Height)
        {
            graphics.DrawImage(image, destRect);
            return;
        }

        // Each slice is a third of the smaller of image and destination, using integer division: a
        // 30x30 image drawn into 100x20 gives slices of 10x6.
        System.Drawing.Size sliceSize = new System.Drawing.Size(System.Math.Min(image.Width / 3, destRect.Width / 3), System.Math.Min(image.Height / 3, destRect.Height / 3));
        System.Drawing.Rectangle destSlice, srcSlice;
        // Corners are copied at their own size from the image's four corners and are drawn only
        // when both slice dimensions are non-zero.
        if (sliceSize.Height > 0 && sliceSize.Width > 0)
        {
            // top (left, right)
            destSlice = new System.Drawing.Rectangle(destRect.Location, sliceSize);

            srcSlice = new System.Drawing.Rectangle(System.Drawing.Point.Empty, sliceSize);

            graphics.DrawImage(image, destSlice, srcSlice, System.Drawing.GraphicsUnit.Pixel);

            destSlice.X = destRect.Right - sliceSize.Width;
            srcSlice.X = image.Width - sliceSize.Width;

            graphics.DrawImage(image, destSlice, srcSlice, System.Drawing.GraphicsUnit.Pixel);

            // bottom (left, right)
            destSlice = new System.Drawing.Rectangle(new System.Drawing.Point(destRect.X, destRect.Bottom - sliceSize.Height), sliceSize);

            srcSlice = new System.Drawing.Rectangle(new System.Drawing.Point(0, image.Height - sliceSize.Height), sliceSize);

            graphics.DrawImage(image, destSlice, srcSlice, System.Drawing.GraphicsUnit.Pixel);

            destSlice.X = destRect.Right - sliceSize.Width;
            srcSlice.X = image.Width - sliceSize.Width;

            graphics.DrawImage(image, destSlice, srcSlice, System.Drawing.GraphicsUnit.Pixel);

        }
        // The top and bottom edges keep the slice height and stretch the image's middle strip
        // (image width minus two slice widths) across the space between the corners.
        if (sliceSize.Height > 0)
        {
            // top
            destSlice = new System.Drawing.Rectangle(
                destRect.X + sliceSize.Width, destRect.Y,
                destRect.Width - 2 * sliceSize.Width, sliceSize.Height);

            srcSlice = new System.Drawing.Rectangle(sliceSize.Width, 0,
                image.Width - 2 * sliceSize.Width, sliceSize.Height);

            graphics.DrawImage(image, destSlice, srcSlice, System.Drawing.GraphicsUnit.Pixel);

            // bottom
            destSlice.Y = destRect.Bottom - sliceSize.Height;

            srcSlice.Y = image.Height - sliceSize.Height;

            graphics.DrawImage(image, destSlice, srcSlice, System.Drawing.GraphicsUnit.Pixel);

        }
        // The left and right edges keep the slice width and stretch the image's middle strip
        // vertically between the corners.
        if (sliceSize.Width > 0)
        {
            // left
            destSlice = new System.Drawing.Rectangle(destRect.X, destRect.Y + sliceSize.Height,
                sliceSize.Width, destRect.Height - 2 * sliceSize.Height);

            srcSlice = new System.Drawing.Rectangle(0, sliceSize.Height,
                sliceSize.Width, image.Height - 2 * sliceSize.Height);

            graphics.DrawImage(image, destSlice, srcSlice, System.Drawing.GraphicsUnit.Pixel);

            // right
            destSlice.X = destRect.Right - sliceSize.Width;

            srcSlice.X = image.Width - sliceSize.Width;

            graphics.DrawImage(image, destSlice, srcSlice, System.Drawing.GraphicsUnit.Pixel);

        }

        // center
        destSlice = new System.Drawing.Rectangle(
            destRect.X + sliceSize.Width, destRect.Y + sliceSize.Height,
            destRect.Width - 2 * sliceSize.Width, destRect.Height - 2 * sliceSize.Height);

        srcSlice = new System.Drawing.Rectangle(sliceSize.Width, sliceSize.Height,
            image.Width - 2 * sliceSize.Width, image.Height - 2 * sliceSize.Height);

        // The centre is always drawn; with a zero slice size it covers the whole destination from
        // the whole image.
        graphics.DrawImage(image, destSlice, srcSlice, System.Drawing.GraphicsUnit.Pixel);
    }

    public static System.Drawing.Rectangle GetImageBounds(
        C1.Win.FlexGrid.Util.Styles.Style style, System.Drawing.Rectangle displayRectangle, System.Drawing.Image image, ImageAlignment imageAlign, bool rtl, System.Drawing.Image paddingsImage = null)
    {
        // For these modes the bounds are the whole display rectangle, and PaintImage decides how
        // the image fills it.
        if (imageAlign == ImageAlignment.None || imageAlign == ImageAlignment.Actual ||
            imageAlign == ImageAlignment.Tile || imageAlign == ImageAlignment.NineSlice)
            return displayRectangle;

        // Spacing must be stored as a boxed int, because it is unboxed directly.
        int spacing = (int)style.GetAttribute("Spacing");
        // With a padding image, left-to-right shifts the area right by the padding image's width
        // plus spacing, while right-to-left narrows it from the right. For example, a 16-pixel
        // padding image with spacing 2 moves X by 18.
        if (paddingsImage != null && !rtl)
        {
            displayRectangle.Offset(paddingsImage.Width + spacing, 0);
        }
        else if (paddingsImage != null && rtl)
        {
            displayRectangle.Width -= paddingsImage.Width + spacing;
        }

        System.Drawing.Rectangle rect = displayRectangle;
        System.Drawing.Size imageSize = image.Size;

        // The bounds start at the image's own size, trimmed to the area, so the image is never
        // enlarged here.
        if (imageSize.Width < rect.Width) rect.Width = imageSize.Width;
        if (imageSize.Height < rect.Height) rect.Height = imageSize.Height;

        // In right-to-left layout left and right alignments swap; centred alignments are left as
        // they are.
        if (rtl)
        {
            switch (imageAlign)
            {
                case ImageAlignment.TopLeft:
                    imageAlign = ImageAlignment.TopRight;
                    break;
                case ImageAlignment.MiddleLeft:
                    imageAlign = ImageAlignment.MiddleRight;
                    break;
                case ImageAlignment.BottomLeft:
                    imageAlign = ImageAlignment.BottomRight;
                    break;
                case ImageAlignment.TopRight:
                    imageAlign = ImageAlignment.TopLeft;
                    break;
                case ImageAlignment.MiddleRight:
                    imageAlign = ImageAlignment.MiddleLeft;
                    break;
                case ImageAlignment.BottomRight:
                    imageAlign = ImageAlignment.BottomLeft;
                    break;
            }
        }
        // dx and dy are the free space beside the image. A 16-wide image in a 50-wide area gives
        // dx 34, so centred alignments shift it by 17.
        int dy = displayRectangle.Height - rect.Height;
        int dx = displayRectangle.Width - rect.Width;
        switch (imageAlign)
        {
            case ImageAlignment.MiddleLeft: rect.Offset(0, dy / 2); break;
            case ImageAlignment.BottomLeft: rect.Offset(0, dy); break;
            case ImageAlignment.TopRight: rect.Offset(dx, 0); break;
            case ImageAlignment.MiddleRight: rect.Offset(dx, dy / 2); break;
            case ImageAlignment.BottomRight: rect.Offset(dx, dy); break;
            case ImageAlignment.TopCenter: rect.Offset(dx / 2, 0); break;
            case ImageAlignment.MiddleCenter: rect.Offset(dx / 2, dy / 2); break;
            case ImageAlignment.BottomCenter: rect.Offset(dx / 2, dy); break;
            // Fits the image to the whole area with its aspect ratio kept, then centres it.
            // Comparing cross products avoids division: for a 100x40 area and a 20x20 image,
            // 100*20 > 40*20, so the width becomes 40*20/20 = 40 and the rectangle moves 30 to the
            // right.
            case ImageAlignment.Stretch:
                rect = displayRectangle;
                if (rect.Width * imageSize.Height > rect.Height * imageSize.Width)
                    rect.Width = rect.Height * imageSize.Width / imageSize.Height;
                else
                    rect.Height = rect.Width * imageSize.Height / imageSize.Width;

                dy = displayRectangle.Height - rect.Height;
                dx = displayRectangle.Width - rect.Width;

                rect.Offset(dx / 2, dy / 2);
                break;
            case ImageAlignment.TopLeft: break;
        }

        // Clipping to the area keeps the bounds from extending past it.
        rect.Intersect(displayRectangle);

        return rect;
    }

    /// <summary>
    /// Gets image rectangle with paddings
    /// </summary>
    public static System.Drawing.Rectangle GetRemainingBounds(
        C1.Win.FlexGrid.Util.Styles.Style style, System.Drawing.Rectangle displayRectangle, System.Drawing.Image image, bool rtl, System.Drawing.Image paddingsImage = null)
    {
        // In Overlay display nothing is reserved for the image, so the whole rectangle remains.
        if ((C1.Win.FlexGrid.DisplayEnum)style.GetAttribute("Display") == C1.Win.FlexGrid.DisplayEnum.Overlay)
            return displayRectangle;

        ImageAlignment ImageAlign = (ImageAlignment)style.GetAttribute("AlignImage");
        // Actual and Tile reserve no space, and with neither image there is nothing to reserve.
        if (ImageAlign == ImageAlignment.Actual || ImageAlign == ImageAlignment.Tile || (image == null && paddingsImage == null)) return displayRectangle;

        System.Drawing.Rectangle rect = displayRectangle;

        int spacing = (int)style.GetAttribute("Spacing");
        int offsetX = 0;
        int offsetY = 0;
        // Widths (or heights) of both images add up, each with its own spacing: a 16x16 image with
        // spacing 2 and no padding image reserves 18 pixels.
        if (paddingsImage != null)
        {
            offsetX = paddingsImage.Width + spacing;
            offsetY = paddingsImage.Height + spacing;
        }
        if (image != null)
        {
            offsetX += image.Width + spacing;
            offsetY += image.Height + spacing;
        }

        // Side alignments reserve width, and TopCenter and BottomCenter reserve height.
        // MiddleCenter, Stretch, NineSlice and None leave the rectangle unchanged.
        if (IsLeft(ImageAlign, rtl))
        {
            // An image on the left pushes the remaining area to the right, while one on the right
            // only narrows it.
            rect.X += offsetX;
            rect.Width -= offsetX;
        }
        else if (IsRight(ImageAlign, rtl))
        {
            rect.Width -= offsetX;
        }
        else if (IsTop(ImageAlign))
        {
            rect.Y += offsetY;
            rect.Height -= offsetY;
        }
        else if (IsBottom(ImageAlign))
        {
            rect.Height -= offsetY;
        }

        rect.Intersect(displayRectangle);

        return rect;
    }

    /// <summary>
    /// Reports whether the image ends up on the left after right-to-left mirroring. Centred and
    /// other modes give false.
    /// </summary>
    public static bool IsLeft(ImageAlignment imageAlign, bool rtl)
    {
        switch (imageAlign)
        {
            case ImageAlignment.TopLeft:
            case ImageAlignment.MiddleLeft:
            case ImageAlignment.BottomLeft:
                return !rtl;
            case ImageAlignment.TopRight:
            case ImageAlignment.MiddleRight:
            case ImageAlignment.BottomRight:
                return rtl;
        }

        return false;
    }

    /// <summary>
    /// Mirror image of IsLeft: left alignments count as right only in right-to-left layout.
    /// </summary>
    public static bool IsRight(ImageAlignment imageAlign, bool rtl)
    {
        switch (imageAlign)
        {
            case ImageAlignment.TopLeft:
            case ImageAlignment.MiddleLeft:
            case ImageAlignment.BottomLeft:
                return rtl;
            case ImageAlignment.TopRight:
            case ImageAlignment.MiddleRight:
            case ImageAlignment.BottomRight:
                return !rtl;
        }

        return false;
    }

    public static bool IsTop(ImageAlignment imageAlign)
    {
        // Only TopCenter counts as top; TopLeft and TopRight are handled as sides by IsLeft and
        // IsRight.
        return imageAlign == ImageAlignment.TopCenter;
    }

    public static bool IsBottom(ImageAlignment imageAlign)
    {
        return imageAlign == ImageAlignment.BottomCenter;
    }

    public static System.Windows.Forms.TextFormatFlags GetTextFormatFlags(
        C1.Win.FlexGrid.Util.Styles.Style style, C1.Win.CoditionalFormatting.IItemStyle imageOverlayStyle, string text, bool rtl)
    {
        // Base flags keep the caller's clipping, lay text out like a text box and show '&'
        // literally instead of as a mnemonic prefix.
        System.Windows.Forms.TextFormatFlags tff = System.Windows.Forms.TextFormatFlags.PreserveGraphicsClipping |
            System.Windows.Forms.TextFormatFlags.TextBoxControl | System.Windows.Forms.TextFormatFlags.NoPrefix;

        System.Drawing.StringTrimming trimming = (System.Drawing.StringTrimming)style.GetAttribute("Trimming");
        // Character and word ellipsis both map to WordEllipsis; any other trimming value adds no
        // ellipsis flag.
        switch (trimming)
        {
            case System.Drawing.StringTrimming.EllipsisCharacter:
            case System.Drawing.StringTrimming.EllipsisWord:
                tff |= System.Windows.Forms.TextFormatFlags.WordEllipsis;
                break;
            case System.Drawing.StringTrimming.EllipsisPath:
                tff |= System.Windows.Forms.TextFormatFlags.PathEllipsis;
                break;
        }

        if (((bool)style.GetAttribute("Wrap")))
            tff |= System.Windows.Forms.TextFormatFlags.WordBreak;

        // Numeric text never gets the RightToLeft flag, even in right-to-left layout.
        if (rtl && !C1.Win.FlexGrid.Util.Types.IsNumeric(text))
            tff |= System.Windows.Forms.TextFormatFlags.RightToLeft;

        // The style's own alignment is used when there is no overlay style or its TextAlignment is
        // unset (0). Otherwise the overlay's alignment sets both directions.
        if (imageOverlayStyle == null || imageOverlayStyle.TextAlignment == 0)
        {
            switch ((CellHorzAlignment)style.GetAttribute("AlignHorz"))
            {
                case CellHorzAlignment.Near:
                case CellHorzAlignment.Start:
                    // Default is zero, meaning left and top, so in right-to-left layout Near and
                    // Start map to Right and Far maps to left.
                    tff |= rtl ? System.Windows.Forms.TextFormatFlags.Right : System.Windows.Forms.TextFormatFlags.Default;
                    break;

                case CellHorzAlignment.Far:
                    tff |= rtl ? System.Windows.Forms.TextFormatFlags.Default : System.Windows.Forms.TextFormatFlags.Right;
                    break;

                case CellHorzAlignment.Center:
                    tff |= System.Windows.Forms.TextFormatFlags.HorizontalCenter;
                    break;

                case CellHorzAlignment.Auto:
                    // Auto right-aligns numbers in either direction; other text goes right only in
                    // right-to-left layout.
                    tff |= C1.Win.FlexGrid.Util.Types.IsNumeric(text)
                    ? System.Windows.Forms.TextFormatFlags.Right
                    : rtl
                        ? System.Windows.Forms.TextFormatFlags.Right
                        : System.Windows.Forms.TextFormatFlags.Default;
                    break;
            }
            switch ((CellVertAlignment)style.GetAttribute("AlignVert"))
            {
                case CellVertAlignment.Top:
                    tff |= System.Windows.Forms.TextFormatFlags.Default;
                    break;
                case CellVertAlignment.Middle:
                    tff |= System.Windows.Forms.TextFormatFlags.VerticalCenter;
                    break;
                case CellVertAlignment.Bottom:
                    tff |= System.Windows.Forms.TextFormatFlags.Bottom;
                    break;
            }
            // Returning here means the overlay mapping below runs only for a non-zero overlay
            // alignment.
            return tff;

        }
        // The overlay alignment is applied as given and is not mirrored for right-to-left layout.
        switch (imageOverlayStyle.TextAlignment)
        {
            case System.Drawing.ContentAlignment.TopLeft:
                tff |= System.Windows.Forms.TextFormatFlags.Default;
                tff |= System.Windows.Forms.TextFormatFlags.Default;
                break;
            case System.Drawing.ContentAlignment.TopCenter:
                tff |= System.Windows.Forms.TextFormatFlags.Default;
                tff |= System.Windows.Forms.TextFormatFlags.HorizontalCenter;
                break;
            case System.Drawing.ContentAlignment.TopRight:
                tff |= System.Windows.Forms.TextFormatFlags.Default;
                tff |= System.Windows.Forms.TextFormatFlags.Right;
                break;
            case System.Drawing.ContentAlignment.MiddleLeft:
                tff |= System.Windows.Forms.TextFormatFlags.VerticalCenter;
                tff |= System.Windows.Forms.TextFormatFlags.Default;
                break;
            case System.Drawing.ContentAlignment.MiddleCenter:
                tff |= System.Windows.Forms.TextFormatFlags.VerticalCenter;
                tff |= System.Windows.Forms.TextFormatFlags.HorizontalCenter;
                break;
            case System.Drawing.ContentAlignment.MiddleRight:
                tff |= System.Windows.Forms.TextFormatFlags.VerticalCenter;
                tff |= System.Windows.Forms.TextFormatFlags.Right;
                break;
            case System.Drawing.ContentAlignment.BottomLeft:
                tff |= System.Windows.Forms.TextFormatFlags.Bottom;
                tff |= System.Windows.Forms.TextFormatFlags.Default;
                break;
            case System.Drawing.ContentAlignment.BottomCenter:
                tff |= System.Windows.Forms.TextFormatFlags.Bottom;
                tff |= System.Windows.Forms.TextFormatFlags.HorizontalCenter;
                break;
            case System.Drawing.ContentAlignment.BottomRight:
                tff |= System.Windows.Forms.TextFormatFlags.Bottom;
                tff |= System.Windows.Forms.TextFormatFlags.Right;
                break;
        }
        return tff;
    }

    /// <summary>
    /// Characters searched for by HasZeroWidthChars, held as shared static state.
    /// </summary>
    static char[] zeroWidthChars = new char[] { '\u200D', '\uE0D0', '\uF154' };

    public static bool HasZeroWidthChars(string text, LineBreakMode mode, bool value)
    {
        // Returns true when value is set in the default mode, or when the text contains any listed
        // character. Otherwise it returns false.
        if (value && mode == LineBreakMode.Default)
            return true;
        if (text != null && text.IndexOfAny(ImagePainter.zeroWidthChars) > -1)
            return true;
        // In a non-default mode the value argument is ignored and only the text decides.
        if (mode != LineBreakMode.Default)
            return false;

        return value;
    }

    public static void DrawImageInCell(
        C1.Win.FlexGrid.Util.Styles.Style style,
        System.Drawing.Graphics graphics, System.Drawing.Rectangle displayRect,
        System.Drawing.Image image, ImageAlignment imageAlign,
        bool rtl, System.Drawing.Image paddingsImage)
    {
        // These bounds already include the padding shift and are passed to PaintImage as its
        // drawing area.
        System.Drawing.Rectangle rect = ImagePainter.GetImageBounds(style, displayRect, image, imageAlign, rtl, paddingsImage);
        ImagePainter.PaintImage(style, graphics, rect, image, imageAlign, rtl);
    }

    public static void PaintImage(
        C1.Win.FlexGrid.Util.Styles.Style style,
        System.Drawing.Graphics graphics, System.Drawing.Rectangle displayRect,
        System.Drawing.Image image, ImageAlignment imageAlign,
        bool rtl)
    {
        switch (imageAlign)
        {
            case ImageAlignment.Actual:
                // Actual draws the image scaled to the whole given rectangle.
                graphics.DrawImage(image, displayRect);
                return;
            case ImageAlignment.Tile:
                // The image is copied into a Bitmap for the TextureBrush, and the brush is
                // translated to the rectangle's corner so tiling starts there rather than at the
                // surface origin.
                using (var bmp = new System.Drawing.Bitmap(image))
                {
                    using (var tb = new System.Drawing.TextureBrush(bmp))
                    {
                        tb.TranslateTransform(displayRect.X, displayRect.Y);
                        graphics.FillRectangle(tb, displayRect);
                    }
                }
                return;
            case ImageAlignment.NineSlice:
                ImagePainter.DrawNineSlice(graphics, image, displayRect);
                return;

            // None draws nothing.
            case ImageAlignment.None:
                break;
            default:
                // remove paddings
                System.Drawing.Rectangle rect = ImagePainter.GetImageBounds(style, displayRect, image, imageAlign, rtl, null);

                // Empty bounds, such as from a zero-width cell, draw nothing.
                if (rect.Width > 0 && rect.Height > 0)
                {
                    if (imageAlign == ImageAlignment.Stretch)
                    {
                        graphics.DrawImage(image, rect);
                        return;
                    }

                    System.Drawing.Bitmap rasterised = null;
                    // A metafile larger than the bounds is first rasterised, so the source
                    // rectangle below crops pixels. The temporary bitmap is disposed after drawing
                    // and stays null otherwise, which makes the using block a no-op.
                    if (image is System.Drawing.Imaging.Metafile && (image.Width > rect.Width || image.Height > rect.Height))
                    {
                        image = rasterised = new System.Drawing.Bitmap(image);
                    }

                    // The source starts at the image's top-left and has the bounds' size, so the
                    // image is drawn pixel for pixel and cropped rather than scaled.
                    var rc2 = new System.Drawing.Rectangle(0, 0, rect.Width, rect.Height);
                    using (rasterised)
                    {
                        graphics.DrawImage(image, rect, rc2, System.Drawing.GraphicsUnit.Pixel);
                    }
                }

                break;
        }
    }

    internal static T CastBrush<T>(this T brush) where T : System.Drawing.Brush
    {
        // Returns the grayscale copy cast back to the caller's brush type. The result is a new
        // brush the caller owns.
        return (T)(System.Object)ToGrayscale(brush);
    }

    internal static System.Drawing.Brush ToGrayscale(this System.Drawing.Brush brush)
    {
        // Each recognised brush type is rebuilt with grayed colours; any other brush is cloned as
        // is, so the result is a new object in every case.
        if (brush is System.Drawing.Drawing2D.HatchBrush hatch)
        {
            return new System.Drawing.Drawing2D.HatchBrush(hatch.HatchStyle, ToGray(hatch.ForegroundColor), ToGray(hatch.BackgroundColor));
        }
        if (brush is System.Drawing.Drawing2D.LinearGradientBrush gradientBrush)
        {
            // The rebuilt gradient runs horizontally along the top edge of the original's
            // rectangle, using its first two linear colours.
            return new System.Drawing.Drawing2D.LinearGradientBrush(
                new System.Drawing.PointF(gradientBrush.Rectangle.Left, gradientBrush.Rectangle.Top),
                new System.Drawing.PointF(gradientBrush.Rectangle.Right, gradientBrush.Rectangle.Top),
                ToGray(gradientBrush.LinearColors[0]),
                ToGray(gradientBrush.LinearColors[1]));
        }
        if (brush is System.Drawing.SolidBrush solid)
        {
            return new System.Drawing.SolidBrush(ToGray(solid.Color));
        }
        return (System.Drawing.Brush)brush.Clone();
    }

    internal static System.Drawing.Pen ToGrayscalePen(this System.Drawing.Pen pen)
    {
        // Clones the pen, then grays its colour and replaces its brush with a grayscale copy.
        var res = (System.Drawing.Pen)pen.Clone();
        res.Color = ToGray(pen.Color);
        res.Brush = ToGrayscale(pen.Brush);
        return res;
    }

    internal static System.Drawing.Color ToGray(this System.Drawing.Color color)
    {
        // Plain average of the three channels with alpha kept: (200 + 100 + 30) / 3 = 110.
        int gray = (color.R + color.G + color.B) / 3;
        return System.Drawing.Color.FromArgb(color.A, gray, gray, gray);
    }

    internal static System.Drawing.Bitmap ToGrayscaleBitmap(this System.Drawing.Image image)
    {
        // The new bitmap has the image's size in pixels and belongs to the caller.
        var bmp = new System.Drawing.Bitmap(image.Width, image.Height);
        using (var g = System.Drawing.Graphics.FromImage(bmp))
        {
            // Each output red, green and blue channel becomes 0.3·R + 0.59·G + 0.11·B of the
            // source pixel, while alpha passes through unchanged.
            var colorMatrix = new System.Drawing.Imaging.ColorMatrix(
                new[]
                {
            new[] { 0.3f, 0.3f, 0.3f, 0, 0 },
            new[] { 0.59f, 0.59f, 0.59f, 0, 0 },
            new[] { 0.11f, 0.11f, 0.11f, 0, 0 },
            new[] { 0f,     0f,     0f,     1f, 0 },
            new[] { 0f,    0f,    0f,    0f, 1f }
                });
            using (var attributes = new System.Drawing.Imaging.ImageAttributes())
            {
                attributes.SetColorMatrix(colorMatrix);
                g.DrawImage(image, new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, attributes);
            }
        }

        return bmp;
    }
}
