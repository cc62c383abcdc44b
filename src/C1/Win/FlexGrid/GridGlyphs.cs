/*
 * Supplies glyph icons for the grid and caches the renderers that draw them. An icon is looked up
 * in three layers: custom icons set on this instance, then a theme table, then icons built from
 * static template properties and cached in a table shared by all instances. Renderers are cached
 * by icon style and glyph, then by a key derived from a CellStyle, and carry that style's colors
 * and font. Setting an icon drops that glyph's renderers, a style change re-applies the style to
 * matching renderers, and a DPI change updates them all when CurrentDpi is next read.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.FlexGrid.Util.Styles;
using System.Collections.Generic;

namespace C1.Win.FlexGrid
{

    /// <summary>
    /// Represents an object decorates grid with custom glyphs overriding default shape.
    /// </summary>
    public class GridGlyphs : IDisposable
    {
        #region dpi
        // Logical DPI of the registry.
        private const int DefaultDpi = 96;
        // Current DPI value.
        private int currentDpi = DefaultDpi;
        #endregion dpi

        #region fields

        /// <summary>
        /// Per-instance lock taken when the theme table is created, when template icons are built,
        /// and when caches are cleared.
        /// </summary>
        private object syncRoot = new object();
        private GridContext gridContext;
        /// <summary>
        /// Template icons keyed by style prefix plus glyph name, for example "Office365." followed
        /// by the name. The field is static, so entries are reused by every instance; a null entry
        /// is stored when no template exists and is retried on later lookups.
        /// </summary>
        private static Hashtable templateIcons = new Hashtable();
        /// <summary>
        /// Static table keyed by glyph name, a dot and icon style name; it is created on the first
        /// lookup made while a grid exists.
        /// </summary>
        private static Hashtable themeIcons;
        /// <summary>
        /// Icons set through SetIcon, keyed by GlyphEnum; created on the first non-null set, so
        /// null means there are none.
        /// </summary>
        private Hashtable customIcons;
        private bool disposed;

        /// <summary>
        /// Maps (icon style, glyph) to a map from GetRendererKey's point to the renderer built for
        /// that cell style.
        /// </summary>
        private Dictionary<Tuple<IconsStyle, GlyphEnum>, Dictionary<Point, IconRenderer>> iconRenderers = new Dictionary<Tuple<IconsStyle, GlyphEnum>, Dictionary<Point, IconRenderer>>();

        #endregion fields

        #region ctors

        internal GridGlyphs(GridContext owner)
        {
            // StyleChanged is subscribed only when the owner has a style context, and Dispose
            // unsubscribes the same way.
            gridContext = owner;
            var context = gridContext?.Styles?.Context;
            if (context != null)
            {
                context.StyleChanged += OnStyleChanged;
            }
        }

        #endregion ctors

        #region Indexers

        /// <summary>
        /// Gets or sets a glyph.
        /// </summary>
        public C1Icon this[GlyphEnum glyph, IconsStyle iconsStyle = IconsStyle.Default]
        {
            get { return GetIcon(glyph, iconsStyle); }
            set { SetIcon(glyph, value, iconsStyle); }
        }

        private C1Icon GetIcon(GlyphEnum glyph, IconsStyle iconsStyle = IconsStyle.Default)
        {
            // Custom icons take precedence over theme icons, and theme icons over templates.
            // Custom icons ignore iconsStyle, so one custom icon serves every style.
            C1Icon ret = GetCustomIcon(glyph);

            if (ret != null)
            {
                return ret;
            }

            ret = GetThemeIcon(glyph, iconsStyle);

            if (ret != null)
            {
                return ret;
            }

            return GetTemplateIcon(glyph, iconsStyle);
        }

        internal C1Icon GetCustomIcon(GlyphEnum glyph)
        {
            if (customIcons == null)
            {
                return null;
            }

            if (!customIcons.Contains(glyph))
            {
                return null;
            }

            return customIcons[glyph] as C1Icon;
        }

        #endregion

        #region methods

        private C1Icon GetThemeIcon(GlyphEnum glyph, IconsStyle iconsStyle = IconsStyle.Default)
        {
            EnsureThemeIcons();

            Hashtable hashtable = themeIcons;

            if (hashtable == null)
            {
                return null;
            }

            // For a glyph named X in the Default style, the key is "X.Default".
            var key = Enum.GetName(typeof(GlyphEnum), glyph) + "." + Enum.GetName(typeof(IconsStyle), iconsStyle);

            if (!hashtable.Contains(key))
            {
                return null;
            }

            return hashtable[key] as C1Icon;
        }

        private void EnsureThemeIcons()
        {
            // Creates the static theme table once; the null test is repeated inside the lock.
            // Before the owner has a grid nothing is created, so GetThemeIcon returns null.
            if (gridContext?.Grid == null)
            {
                return;
            }

            if (themeIcons != null)
            {
                return;
            }

            lock (syncRoot)
            {
                if (themeIcons != null)
                {
                    return;
                }

                themeIcons = new Hashtable();

                if (!Application.RenderWithVisualStyles)
                {
                    return;
                }
            }
        }

        private C1Icon GetTemplateIcon(GlyphEnum glyph, IconsStyle iconsStyle = IconsStyle.Default)
        {
            C1Icon icon = null;
            string styleString = string.Empty;

            // Styles other than Default and Office365 get no prefix, so their key is the bare
            // glyph name.
            switch (iconsStyle)
            {
                case IconsStyle.Default:
                    styleString = "Default.";
                    break;
                case IconsStyle.Office365:
                    styleString = "Office365.";
                    break;
                default:
                    break;
            }

            string enumName = styleString + glyph.ToString();

            var hashtable = templateIcons;

            if (hashtable != null && hashtable.Contains(enumName))
            {
                icon = hashtable[enumName] as C1Icon;
                if (icon != null) // NOTE: don't lock
                {
                    return icon;
                }
            }



            // Under the lock the table is checked again, then the template is built and its
            // result, possibly null, is stored.
            lock (syncRoot)
            {
                if (hashtable != null)
                {
                    if (hashtable.Contains(enumName))
                    {
                        icon = hashtable[enumName] as C1Icon;
                        if (icon != null)
                        {
                            return icon;
                        }
                    }

                    var template = GetIconTemplate(glyph, iconsStyle);
                    if (template != null)
                    {
                        icon = template.CreateIcon();
                    }

                    hashtable[enumName] = icon;
                }
            }
            return icon;
        }

        internal void SetIcon(GlyphEnum glyph, C1Icon icon, IconsStyle iconsStyle = IconsStyle.Default)
        {
            // A null icon removes the custom icon, so lookups fall back to theme and template
            // icons; a non-null one replaces it. Either way the grid gets a GridChanged
            // notification.
            if (customIcons == null && icon != null)
            {
                customIcons = new Hashtable();
            }

            var hashtable = customIcons;

            if (icon != null)
            {
                hashtable[glyph] = icon;
            }
            else
            {
                if (hashtable != null && hashtable.Contains(glyph))
                {
                    hashtable.Remove(glyph);
                }
            }

            // The cached renderers for this glyph still hold the old icon, so they are dropped and
            // rebuilt on next use. The entries of every style are removed, since the user icon
            // applies to every style.
            foreach (IconsStyle style in Enum.GetValues(typeof(IconsStyle)))
            {
                iconRenderers.Remove(Tuple.Create(style, glyph));
            }
            gridContext?.OnGridChanged(GridChangedTypeEnum.GridChanged);
        }


        internal void ClearCaches()
        {
            // Empties the theme, template and renderer caches but keeps custom icons.
            // templateIcons is static, so clearing it affects every instance.
            lock (syncRoot)
            {
                themeIcons = null;

                templateIcons?.Clear();

                iconRenderers?.Clear();
            }
        }

        #endregion methods

        #region IDisposable

        /// <summary>Called by the Dispose method.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Only the event subscription is released; caches and custom icons stay as they are.
            if (disposing)
            {
                var context = gridContext?.Styles?.Context;
                if (context != null)
                {
                    context.StyleChanged -= OnStyleChanged;
                }
            }

            disposed = true;
        }

        #endregion IDisposable

        private int CurrentDpi
        {
            // Reading this also syncs cached renderers: when the grid's DPI differs from the last
            // value, every renderer gets the new DeviceDpi. Without a grid it reports 96.
            get
            {
                var grid = gridContext?.Grid;
                if (grid == null)
                {
                    currentDpi = DefaultDpi;
                    return currentDpi;
                }

                int w = grid.GetDpi();
                if (currentDpi != w)
                {
                    currentDpi = w;

                    foreach (var dict in iconRenderers)
                    {
                        foreach (var keyValuePair in dict.Value)
                        {
                            keyValuePair.Value.DeviceDpi = currentDpi;
                        }
                    }
                }


                return currentDpi;

            }
        }

        /// <summary>
        /// Gets the image for the icon with specified style applied.
        /// </summary>
        /// <param name="glyph">The value indicating glyph to retrieve its image.</param>
        /// <param name="cs">
        /// The source <see cref="CellStyle"/> to apply style information (such as color, gradient, hatch etc.) from.
        /// If the value is null, no user defined style information applied to the icon drawn.
        /// </param>
        /// <param name="iconsStyle">The style of icon being obtained.</param>
        /// <returns>The image of styled icon.</returns>
        public Image GetIconImage(GlyphEnum glyph, CellStyle cs, IconsStyle iconsStyle = IconsStyle.Default)
        {
            // Returns null when GetRenderer finds or builds nothing; with cs null, that happens
            // until some call with a style has created the cache entry for this glyph and icon
            // style.
            var renderer = GetRenderer(glyph, cs, iconsStyle);

            if (renderer == null)
            {
                return null;
            }

            return renderer.GetImage();
        }

        internal Size GetIconSize(GlyphEnum glyph, CellStyle cs, IconsStyle iconsStyle = IconsStyle.Default)
        {
            var renderer = GetRenderer(glyph, cs, iconsStyle);

            if (renderer == null)
            {
                return Size.Empty;
            }

            return renderer.ScaledSize;
        }

        internal int GetIconWidth(GlyphEnum glyph, CellStyle cs, IconsStyle iconsStyle = IconsStyle.Default)
        {
            return GetIconSize(glyph, cs, iconsStyle).Width;
        }

        internal int GetIconHeight(GlyphEnum glyph, CellStyle cs, IconsStyle iconsStyle = IconsStyle.Default)
        {
            return GetIconSize(glyph, cs, iconsStyle).Height;
        }

        /// <summary>
        /// Refreshes only the renderers whose key matches the changed style, across all glyphs and
        /// icon styles; a general change (no style) drops them all, to be rebuilt on next use.
        /// </summary>
        private void OnStyleChanged(object sender, global::StyleChangedEventArgs e)
        {
            if (e.Style == null)
            {
                iconRenderers.Clear();
                return;
            }

            var cs = new CellStyle(e.Style);
            var point = GetRendererKey(cs);

            // Every (style, glyph) map is checked for the changed style's key, and matching
            // renderers are restyled in place rather than rebuilt.
            foreach (var dict in iconRenderers.Values)
            {
                IconRenderer result = null;
                if (dict.TryGetValue(point, out result))
                {
                    ApplyStyle(result, cs);
                }
            }
        }

        private IconRenderer GetRenderer(GlyphEnum glyph, CellStyle cs, IconsStyle iconsStyle = IconsStyle.Default)
        {

            // Returns the cached renderer for this icon style, glyph and cell style, or builds one
            // from the icon chosen by the indexer at CurrentDpi, styles it and caches it. A first
            // request with cs null creates nothing and returns null.
            var key = Tuple.Create(iconsStyle, glyph);

            Dictionary<Point, IconRenderer> dict = null;
            var pointKey = Point.Empty;
            IconRenderer renderer = null;

            if (iconRenderers.TryGetValue(key, out dict))
            {
                // When an entry exists and cs is null, the empty key is used and no style is applied.
                pointKey = cs != null ? GetRendererKey(cs) : Point.Empty;

                if (dict.TryGetValue(pointKey, out renderer))
                {
                    return renderer;
                }

                renderer = IconRenderer.CreateRenderer(this[glyph, iconsStyle], CurrentDpi);
                ApplyStyle(renderer, cs);
                dict.Add(pointKey, renderer);
                return renderer;
            }
            else
            {
                if (cs != null)
                {
                    pointKey = GetRendererKey(cs);
                    renderer = IconRenderer.CreateRenderer(this[glyph, iconsStyle], CurrentDpi);
                    ApplyStyle(renderer, cs);
                    dict = new Dictionary<Point, IconRenderer>();
                    dict.Add(pointKey, renderer);
                    iconRenderers.Add(key, dict);
                    return renderer;
                }
            }


            return null;
        }

        private static Point GetRendererKey(CellStyle cs)
        {
            // X adds the style's hash to its back color's hash, and Y is the parent style's hash,
            // or the style's own when it has no parent. Example: style hash 10, back color hash 5
            // and parent hash 3 give (15, 3). Cell styles that produce equal points share one
            // renderer.
            var style = cs._style;
            var parent = style.GetParent();
            var realStyle = parent != null ? parent : style;
            return new Point(style.GetHashCode() + cs.BackColor.GetHashCode(), realStyle.GetHashCode());
        }

        private void ApplyStyle(IconRenderer renderer, CellStyle cs, bool applyBackColor = true)
        {
            // Sets the fore color and, unless applyBackColor is false, the back color. Font
            // renderers also take the font and text format flags. Composite renderers pass the
            // style on to each child without the back color.
            if (renderer == null || cs == null)
            {
                return;
            }
            renderer.Color = cs.ForeColor;

            if (applyBackColor)
            {
                renderer.BackColor = cs.BackColor;
            }

            switch (renderer)
            {
                case FontIconRenderer fontRenderer:
                    fontRenderer.Font = cs.Font;
                    fontRenderer.TextFormatFlags = ImagePainter.GetTextFormatFlags(cs._style, null, fontRenderer.Text, false);
                    break;
                case CompositeIconRenderer compositeRenderer:
                    foreach (var r in compositeRenderer.IconRenderers)
                    {
                        ApplyStyle(r, cs, false);
                    }
                    break;
                default:
                    return;
            }
        }

        private C1IconTemplate GetIconTemplate(GlyphEnum glyph, IconsStyle iconsStyle = IconsStyle.Default)
        {
            // Reads a static property named after the glyph through reflection; a glyph with no
            // such property yields null, which GetTemplateIcon stores for that key.
            System.Reflection.PropertyInfo pp = null;
            if (iconsStyle == IconsStyle.Office365)
            {
                pp = typeof(Office365IconTemplate).GetProperty(glyph.ToString());
            }

            if (pp == null)
            {
                pp = typeof(IconTemplate).GetProperty(glyph.ToString());
            }

            if (pp == null)
            {
                return null;
            }

            return pp.GetValue(null, null) as C1IconTemplate;
        }
    }
}
