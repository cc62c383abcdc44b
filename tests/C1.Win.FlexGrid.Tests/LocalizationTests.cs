using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using C1.Util.Localization;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 32: the grid's texts come from the resources a program gives RuntimeStrings
    /// (RuntimeStrings.ResourceManager), for the UI culture or, in the grid's dialogs, for the
    /// grid's Language; English where the resources hold no text.
    /// </summary>
    public class LocalizationTests : IDisposable
    {
        const string FrenchOperators = "(Aucun)|Égal|Différent|Supérieur|Inférieur|Supérieur ou égal|Inférieur ou égal|Contient|Ne contient pas|Commence par|Finit par";

        readonly string _dir = Path.Combine(Path.GetTempPath(), "flexgrid-strings-" + Guid.NewGuid().ToString("N"));
        readonly CultureInfo _culture = Thread.CurrentThread.CurrentUICulture;

        public LocalizationTests()
        {
            // a program's resources, written as .resources files: one neutral text and French texts
            Directory.CreateDirectory(_dir);
            using (var w = new ResourceWriter(Path.Combine(_dir, "GridStrings.resources")))
                w.AddResource("ContextMenu.SortAscending", "Sort A to Z");
            using (var w = new ResourceWriter(Path.Combine(_dir, "GridStrings.fr.resources")))
            {
                w.AddResource("ContextMenu.SortAscending", "Tri croissant");
                w.AddResource("ConditionFilterEditorCmbItems", FrenchOperators);
                w.AddResource("ConditionFilterEditor._btnAnd", "Et");
            }
            RuntimeStrings.ResourceManager = ResourceManager.CreateFileBasedResourceManager("GridStrings", _dir, null);
        }

        public void Dispose()
        {
            RuntimeStrings.ResourceManager.ReleaseAllResources();
            RuntimeStrings.ResourceManager = null;
            Thread.CurrentThread.CurrentUICulture = _culture;
            Directory.Delete(_dir, true);
        }

        // the texts of a condition filter editor that the grid opens for its first column
        static string[] EditorTexts(C1FlexGrid grid)
        {
            using (var editor = new ConditionFilterEditor())
            {
                ((IC1ColumnFilterEditor)editor).Initialize(grid, 1, new ConditionFilter());
                var and = editor.Controls.Find("_btnAnd", true).Single();
                var ops = (ComboBox)editor.Controls.Find("_cmbOp1", true).Single();
                return new[] { and.Text, (string)ops.Items[1], ops.Items.Count.ToString() };
            }
        }

        [Fact]
        public void GridTexts_ComeFromTheGivenResources_ForTheUICultureOrTheGridsLanguage_EnglishOtherwise()
        {
            using (var grid = new C1FlexGrid())
            {
                grid.Cols.Count = 2;

                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                Assert.Equal("Tri croissant", RuntimeStrings.ContextMenu.SortAscending);
                Assert.Equal("Sort Descending", RuntimeStrings.ContextMenu.SortDescending);   // not in the resources
                Assert.Equal(new[] { "Et", "Égal", "11" }, EditorTexts(grid));

                // the dialogs follow the grid's Language before the UI culture
                // (the operator list, missing from the English resources, falls back to the UI culture's text)
                grid.Language = Language.English;
                Assert.Equal(new[] { "A&nd", "Égal", "11" }, EditorTexts(grid));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Sort A to Z", RuntimeStrings.ContextMenu.SortAscending);
                grid.Language = Language.French;
                Assert.Equal(new[] { "Et", "Égal", "11" }, EditorTexts(grid));

                // no resources: English
                RuntimeStrings.ResourceManager = null;
                Assert.Equal(new[] { "A&nd", "Equals", "11" }, EditorTexts(grid));
                Assert.Equal("Sort Ascending", RuntimeStrings.ContextMenu.SortAscending);
                RuntimeStrings.ResourceManager = ResourceManager.CreateFileBasedResourceManager("GridStrings", _dir, null);
            }
        }
    }
}
