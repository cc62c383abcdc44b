/*
 * Tests that a grid's data, styles, layout, images, maps, merging and tree nodes survive a trip
 * through WriteXml and ReadXml: to a file, to a TextWriter, inside a host XML document, and back
 * through a TextReader. MakeGrid builds the one fixture every test starts from. Each test then
 * writes that grid, reads it into a fresh grid and checks the copy. The XmlOptions flags given on
 * each side decide what travels, and a part left out on either side is missing from the copy.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 23: a grid written with WriteXml and read with ReadXml into a new grid has the same
    /// data, styles and layout.
    /// </summary>
    public class XmlLayoutTests
    {
        /// <summary>
        /// Adds nothing to C1FlexGridBase, so reading into it shows the layout loads on the base
        /// class alone.
        /// </summary>
        class BareGrid : C1FlexGridBase
        {
        }

        /// <summary>
        /// Column 2 holds 42, is typed int, has the format "0.00" and maps 42 to "answer". Its
        /// display text therefore tells which parts were read: "answer" with maps, "42.00" with the
        /// format but no map, and "42" with neither.
        /// </summary>
        static C1FlexGrid MakeGrid()
        {
            var grid = new C1FlexGrid();
            grid.Rows.Count = 6;
            grid.Cols.Count = 4;
            grid.Cols[1].Name = "name";
            grid.Cols[1].Caption = "Name";
            grid.Cols[2].DataType = typeof(int);
            grid.Cols[2].Width = 123;
            grid.Cols[2].Format = "0.00";
            grid.Cols[3].Visible = false;
            grid.Rows[2].Height = 40;
            grid[1, 1] = "alpha";
            grid[1, 2] = 42;
            grid[2, 1] = "beta";
            var s = grid.Styles.Add("Hot");
            s.BackColor = Color.OrangeRed;
            s.Font = new Font(FontFamily.GenericSansSerif, 11, FontStyle.Italic);
            // The style goes on cell (2,1), which holds "beta", so the copy can be checked for the
            // name "Hot" on that same cell.
            grid.SetCellStyle(2, 1, s);
            grid.Cols[2].DataMap = new Hashtable { { 42, "answer" } };
            // A 6x6 red bitmap. Pixel (3,3) is sampled after reading to show the image's pixels
            // came through, not just an image object.
            var img = new Bitmap(6, 6);
            using (var g = Graphics.FromImage(img))
                g.Clear(Color.Red);
            grid.SetCellImage(1, 1, img);
            grid.AllowMerging = AllowMergingEnum.Custom;
            // Covers rows 4 to 5 and columns 1 to 2. The test later asks for the merged range at
            // (5,2), its bottom-right corner.
            grid.MergedRanges.Add(4, 1, 5, 2);
            grid.Tree.Column = 1;
            // Row 3 becomes a tree node at level 1 in tree column 1, and IsNode and Node.Level are
            // checked on the copy.
            grid.Rows[3].IsNode = true;
            grid.Rows[3].Node.Level = 1;
            grid.AllowAddNew = false;
            grid.AllowEditing = false;
            return grid;
        }

        [Fact]
        public void WriteXmlThenReadXml_GivesTheSameGrid()
        {
            var grid = MakeGrid();
            // GetTempFileName creates an empty file, and the finally block deletes it even when an
            // assertion throws.
            string file = Path.GetTempFileName();
            try
            {
                grid.WriteXml(file);
                var copy = new C1FlexGrid();
                copy.ReadXml(file);

                Assert.Equal(6, copy.Rows.Count);
                Assert.Equal(4, copy.Cols.Count);
                Assert.False(copy.AllowEditing);
                Assert.Equal("alpha", copy[1, 1]);
                Assert.Equal(42, copy[1, 2]);
                Assert.Equal("beta", copy[2, 1]);
                Assert.Equal("Name", copy.Cols["name"].Caption);
                Assert.Equal(typeof(int), copy.Cols[2].DataType);
                Assert.Equal(123, copy.Cols[2].Width);
                Assert.Equal("0.00", copy.Cols[2].Format);
                Assert.False(copy.Cols[3].Visible);
                Assert.Equal(40, copy.Rows[2].Height);
                // Gives "answer" only because column 2's data map was read and turns the stored 42
                // into its label.
                Assert.Equal("answer", copy.GetDataDisplay(1, 2));
                var hot = copy.GetCellStyle(2, 1);
                Assert.Equal("Hot", hot.Name);
                Assert.Equal(Color.OrangeRed.ToArgb(), hot.BackColor.ToArgb());
                Assert.True(hot.Font.Italic);
                var img = (Bitmap)copy.GetCellImage(1, 1);
                Assert.Equal(Color.Red.ToArgb(), img.GetPixel(3, 3).ToArgb());
                Assert.Equal(AllowMergingEnum.Custom, copy.AllowMerging);
                Assert.Equal(copy.GetCellRange(4, 1, 5, 2), copy.GetMergedRange(5, 2));
                Assert.True(copy.Rows[3].IsNode);
                Assert.Equal(1, copy.Rows[3].Node.Level);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void XmlOptions_ChooseWhatIsWrittenAndRead()
        {
            var grid = MakeGrid();
            // the grid's layout as one element of a program's own document
            var text = new StringWriter();
            // The writer is left open inside the Settings element so that WriteXml writes the grid
            // as a child of it.
            var writer = new XmlTextWriter(text);
            writer.WriteStartElement("Settings");
            grid.WriteXml(writer, XmlOptions.ColumnInfo | XmlOptions.Data);
            writer.WriteEndElement();
            // Without Flush, buffered output may not have reached the StringWriter when
            // text.ToString() is loaded.
            writer.Flush();

            var doc = new XmlDocument();
            doc.LoadXml(text.ToString());
            var copy = new C1FlexGrid();
            // Reading with All still restores only what was written, starting from the host
            // Settings element.
            copy.ReadXml(doc.DocumentElement, XmlOptions.All);

            Assert.Equal("alpha", copy[1, 1]);
            Assert.Equal(123, copy.Cols[2].Width);
            // styles (with the column's format), images and maps were not written
            Assert.Null(copy.Styles["Hot"]);
            Assert.Null(copy.GetCellImage(1, 1));
            // "42", not "answer" or "42.00", shows that neither the map nor the column format was
            // read.
            Assert.Equal("42", copy.GetDataDisplay(1, 2));

            // reading only the data leaves the columns as they are
            var copy2 = new C1FlexGrid();
            var plain = new StringWriter();
            grid.WriteXml(plain);
            // The file holds everything, but only Data is read, so column 2 keeps the new grid's
            // default width.
            copy2.ReadXml(new StringReader(plain.ToString()), XmlOptions.Data);
            Assert.Equal("alpha", copy2[1, 1]);
            Assert.NotEqual(123, copy2.Cols[2].Width);

            // a grid derived from the base class reads the same layout
            var bare = new BareGrid();
            bare.ReadXml(new StringReader(plain.ToString()));
            Assert.Equal(123, bare.Cols[2].Width);
        }

        [Fact]
        public void LayoutWithoutMaps_ReadsBack()
        {
            var grid = MakeGrid();
            var noMaps = new StringWriter();
            // All with the Maps flag cleared, which the next line checks by the absence of a
            // DataMap element.
            grid.WriteXml(noMaps, XmlOptions.All & ~XmlOptions.Maps);
            Assert.DoesNotContain("<DataMap>", noMaps.ToString());
            var copy = new C1FlexGrid();
            copy.ReadXml(new StringReader(noMaps.ToString()));
            Assert.Equal(123, copy.Cols[2].Width);
            // "42.00" means the column format was applied but no map replaced the value.
            Assert.Equal("42.00", copy.GetDataDisplay(1, 2));

            // a file with maps and images, read without them
            var all = new StringWriter();
            grid.WriteXml(all);
            var copy2 = new C1FlexGrid();
            // Data and Maps are left out of the read, so the map in the text is skipped and the
            // column's DataMap stays null.
            copy2.ReadXml(new StringReader(all.ToString()), XmlOptions.Styles | XmlOptions.ColumnInfo | XmlOptions.RowInfo);
            Assert.Equal(123, copy2.Cols[2].Width);
            Assert.Equal(40, copy2.Rows[2].Height);
            Assert.Null(copy2.Cols[2].DataMap);
        }

        [Fact]
        public void ImageMap_ReadsBack()
        {
            var grid = MakeGrid();
            var img = new Bitmap(6, 6);
            using (var g = Graphics.FromImage(img))
                g.Clear(Color.Blue);
            grid.Cols[1].ImageMap = new Hashtable { { "alpha", img } };
            var text = new StringWriter();
            grid.WriteXml(text);
            var copy = new C1FlexGrid();
            copy.ReadXml(new StringReader(text.ToString()));
            // The image map is keyed by the cell value "alpha", and the blue pixel at (3,3)
            // confirms the bitmap was restored.
            var read = (Bitmap)copy.Cols[1].ImageMap["alpha"];
            Assert.Equal(Color.Blue.ToArgb(), read.GetPixel(3, 3).ToArgb());
        }

        [Fact]
        public void FocusRectAndIconsStyle_ReadBackWithTheStyles()
        {
            var grid = MakeGrid();
            grid.FocusRect = FocusRectEnum.Solid;
            grid.IconsStyle = IconsStyle.Office365;
            var text = new StringWriter();
            // FocusRect and IconsStyle are written and read with the Styles option alone.
            grid.WriteXml(text, XmlOptions.Styles);
            var copy = new C1FlexGrid();
            copy.ReadXml(new StringReader(text.ToString()), XmlOptions.Styles);
            Assert.Equal(FocusRectEnum.Solid, copy.FocusRect);
            Assert.Equal(IconsStyle.Office365, copy.IconsStyle);
        }
    }
}
