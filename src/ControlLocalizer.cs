/*
 * Translates a Windows Forms control's text from an XML resource embedded in the control's own
 * assembly and named after its type. LocalizeControl picks a culture code from the host's language
 * or the current UI culture, and LocalizeForCulture finds the matching culture group, falling back
 * to the two-letter code and from Norwegian variants to "no". Each entry in the group names a
 * child control or tool strip item, found through FindItem, whose text or list items are replaced.
 * The same culture is then applied recursively to child controls from the same assembly.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.IO;
using C1.Util.Localization;
using System.Globalization;

internal class ControlLocalizer
{
    /// <summary>
    /// Returns whether a culture group was found for c; a null host leaves the choice to the UI
    /// culture alone.
    /// </summary>
    public static bool LocalizeControl(IGridHost loc, Control c)
    {
        // Traditional Chinese regions share one group, so "zh-HK" and "zh-MO" become "zh-TW";
        // names such as "de-AT" pass through and are shortened later.
        string culture = CultureInfo.CurrentUICulture.Name;
        if (culture == "zh-TW" || culture == "zh-HK" || culture == "zh-MO")
            culture = "zh-TW";

        if (loc != null)
        {
            // A language the host reports overrides the UI culture; a value with no case here
            // keeps the UI culture.
            switch (loc.GetLanguageId())
            {
                case Language.Arabic:
                    culture = "ar";
                    break;
                case Language.Czech:
                    culture = "cs";
                    break;
                case Language.Danish:
                    culture = "da";
                    break;
                case Language.Dutch:
                    culture = "nl";
                    break;
                case Language.English:
                    culture = "en";
                    break;
                case Language.Finnish:
                    culture = "fi";
                    break;
                case Language.French:
                    culture = "fr";
                    break;
                case Language.German:
                    culture = "de";
                    break;
                case Language.Greek:
                    culture = "el";
                    break;
                case Language.Hebrew:
                    culture = "he";
                    break;
                case Language.Italian:
                    culture = "it";
                    break;
                case Language.Japanese:
                    culture = "ja";
                    break;
                case Language.Norwegian:
                    culture = "no";
                    break;
                case Language.Polish:
                    culture = "pl";
                    break;
                case Language.Portuguese:
                    culture = "pt";
                    break;
                case Language.Russian:
                    culture = "ru";
                    break;
                case Language.Slovak:
                    culture = "sk";
                    break;
                case Language.Spanish:
                    culture = "es";
                    break;
                case Language.Swedish:
                    culture = "sv";
                    break;
                case Language.Chinese:
                    culture = "zh";
                    break;
                case Language.ChineseTraditional:
                    culture = "zh-TW";
                    break;
                case Language.Turkish:
                    culture = "tr";
                    break;
                case Language.Persian:
                    culture = "fa";
                    break;
                case Language.Korean:
                    culture = "ko";
                    break;
                case Language.Hungarian:
                    culture = "hu";
                    break;
            }
        }
        return LocalizeForCulture(loc, c, culture);
    }

    /// <summary>
    /// Returns false only when no group exists for c itself; results for child controls are
    /// ignored.
    /// </summary>
    internal static bool LocalizeForCulture(IGridHost loc, Control c, string culture)
    {
        XmlNode xmlNode = FindGroup(c, culture);
        if (xmlNode == null)
        {
            // Try language from culture without country (e.g. "no", "pt" from "nb", "pt-BR")
            if (culture.Length > 2)
            {
                // Keeps the first two characters, so "pt-BR" retries as "pt"; a two-letter code is
                // not retried.
                culture = culture.Substring(0, 2);
                xmlNode = FindGroup(c, culture);
            }
        }
        // Uses the possibly shortened code: "nb-NO" becomes "nb" above and, failing that, is
        // looked up as "no".
        if (xmlNode == null)
        {
            // Handle special Norwegian variations
            if (culture == "nb" || culture == "nn")
                xmlNode = FindGroup(c, "no");
        }
        if (xmlNode == null)
            return false;

        // Each child of the culture element must be an element with a name attribute, or reading
        // the name fails; names with no matching control or tool item are skipped.
        foreach (XmlNode node in xmlNode.ChildNodes)
        {
            string name = node.Attributes["name"].Value;
            LocalizedTarget item = FindItem(c, name);
            if (item != null)
            {
                XmlAttribute attr = node.Attributes["text"];
                if (attr != null)
                {
                    // With a host, the XML value, entry name, owning control and target component
                    // go to GetObjectString and its result becomes the text; without one the XML
                    // value is used directly.
                    string text = loc != null ? loc.GetObjectString(attr.Value, name, c, item.Component) : attr.Value;
                    item.Text = text;
                }
                attr = node.Attributes["items"];
                if (attr != null)
                {
                    string items = loc != null ? loc.GetObjectString(attr.Value, name, c, item.Component) : attr.Value;
                    item.SetItems(items);
                }
            }
        }

        // Localize all user controls on this control.
        Assembly me = c.GetType().Assembly;
        // Only direct children are tested, so a same-assembly control inside a container from
        // another assembly, such as a Panel, is not visited; the resolved culture is passed down,
        // not the original.
        foreach (Control uc in c.Controls)
        {
            // check if it's a user control, i.e. from the same assembly
            if (uc.GetType().Assembly == me)
            {
                LocalizeForCulture(loc, uc, culture);
            }
        }

        return true;
    }

    /// <summary>
    /// Wraps either a Control or a ToolStripItem, one of which is set, so updates need not know
    /// which kind was found.
    /// </summary>
    internal class LocalizedTarget
    {
        Control _ctrl;
        ToolStripItem _item;

        public LocalizedTarget(Control ctrl)
        {
            _ctrl = ctrl;
        }

        public LocalizedTarget(ToolStripItem tool)
        {
            _item = tool;
        }

        public System.ComponentModel.Component Component
        {
            get
            {
                if (_ctrl == null)
                    return _item;
                return _ctrl;
            }
        }

        public string Text
        {
            set
            {
                if (_ctrl != null)
                    _ctrl.Text = value;
                else
                    _item.Text = value;
            }
        }

        /// <summary>
        /// Splits on '|' and replaces the list only when the count matches: "A|B|C" replaces a
        /// three-item combo box but leaves a two-item one unchanged; other controls are ignored.
        /// </summary>
        public void SetItems(string items)
        {
            string[] itemArray = items.Split('|');
            ComboBox cbx = _ctrl as ComboBox;
            if (cbx != null)
            {
                if (cbx.Items.Count == itemArray.Length)
                {
                    cbx.Items.Clear();
                    cbx.Items.AddRange(itemArray);
                }
            }
            else
            {
                ListBox lbx = _ctrl as ListBox;
                if (lbx != null)
                {
                    if (lbx.Items.Count == itemArray.Length)
                    {
                        lbx.Items.Clear();
                        lbx.Items.AddRange(itemArray);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first control named name anywhere below parent; otherwise searches tool strips
    /// directly under parent, their top-level items and one drop-down level, returning null when
    /// nothing matches.
    /// </summary>
    internal static LocalizedTarget FindItem(Control parent, string name)
    {
        // Search within this control's Controls, recursively.

        Control[] found = parent.Controls.Find(name, true);
        if (found.Length > 0)
            return new LocalizedTarget(found[0]);

        foreach (Control child in parent.Controls)
        {
            ToolStrip menu = child as ToolStrip;
            if (menu != null)
            {
                ToolStripItem tool = menu.Items[name];
                if (tool != null)
                    return new LocalizedTarget(tool);

                foreach (ToolStripItem item in menu.Items)
                {
                    ToolStripDropDownItem tsdd = item as ToolStripDropDownItem;
                    if (tsdd != null)
                    {
                        ToolStripItem sub = tsdd.DropDownItems[name];
                        if (sub != null)
                            return new LocalizedTarget(sub);
                    }
                }
            }
        }

        return null;
    }

    // Find XML specification of culture for the definition of the names and text
    // of all controls included in the definition
    static XmlNode FindGroup(object obj, string culture)
    {
        // The resource is reloaded and parsed on every lookup, so fallback can parse it up to
        // three times.
        XmlDocument doc = GetDoc(obj);
        if (doc != null)
        {
            // Matches only direct children of the root, e.g. culture "de" selects the culture
            // element whose id attribute is "de".
            string expr = string.Format("culture[@id=\"{0}\"]", culture);
            XmlNode node = doc.DocumentElement.SelectSingleNode(expr);
            if (node != null)
                return node;
        }
        return null;
    }

    // Gets the XML document which is embedded in the assembly
    // Name of document is always: ControlName.Localize.xml
    static XmlDocument GetDoc(object obj)
    {
        // Uses the runtime type's short name and assembly, so a type named MainForm needs a
        // resource ending in "MainForm.Localize.xml"; the first such name wins.
        string xmlName = string.Format("{0}.Localize.xml", obj.GetType().Name);
        Assembly asm = obj.GetType().Assembly;
        foreach (string name in asm.GetManifestResourceNames())
        {
            if (name.EndsWith(xmlName))
            {
                using (Stream strm = asm.GetManifestResourceStream(name))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(strm);
                    return doc;
                }
            }
        }
        return null;
    }
}
