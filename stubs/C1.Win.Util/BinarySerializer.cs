// Stand-in for the maker's WinForms helper library (C1.Win.Util): writes images as base-64 text,
// on their own or inside XML, and reads them back.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;

namespace C1.Win.Util
{
    /// <summary>
    /// Turns images into base-64 strings and back.
    /// </summary>
    public static class BinarySerializer
    {
        /// <summary>
        /// Gets the image's bytes as a base-64 string: in the image's own format when it can be
        /// written in that format, as PNG otherwise (images drawn in memory, metafiles, icons).
        /// </summary>
        public static string ImageToBase64String(Image image)
        {
            ImageFormat format = ImageFormat.Png;
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.FormatID == image.RawFormat.Guid)
                {
                    format = image.RawFormat;
                    break;
                }
            }
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, format);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Reads an image from the base-64 string of its bytes.
        /// </summary>
        public static Image ImageFromBase64String(string data)
        {
            // The stream stays open for the life of the image, as GDI+ reads it on demand.
            return Image.FromStream(new MemoryStream(Convert.FromBase64String(data)));
        }

        /// <summary>
        /// Writes the image as the base-64 text of the element being written.
        /// </summary>
        public static void SaveImage(XmlWriter writer, Image image)
        {
            writer.WriteString(ImageToBase64String(image));
        }

        /// <summary>
        /// Reads the image written by SaveImage from the text of the element.
        /// </summary>
        public static Image LoadImage(XmlNode node)
        {
            return ImageFromBase64String(node.InnerText);
        }
    }
}
