// Stand-in for the maker's localization library (C1.Win.Localization): localizes the texts of a
// dialog's controls. It hands on to the product's ControlLocalizer, which applies the texts of an
// XML resource "<ControlType>.Localize.xml" embedded beside the control's type, and then applies
// the texts that the strings class's resources hold for the dialog.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;

namespace C1.Win.Localization
{
    public static partial class StringsManager
    {
        /// <summary>
        /// Localizes the texts of control's child controls and tool strip items for culture. First
        /// the XML resource beside the control's type is applied (see ControlLocalizer), then every
        /// resource of the strings class named "&lt;controlType.Name&gt;.&lt;child name&gt;" (for
        /// example "FilterEditorForm._btnApplyFilter") becomes the text of the child of that name.
        /// </summary>
        public static void LocalizeControl(Type stringsType, Control control, Type controlType, CultureInfo culture)
        {
            ControlLocalizer.LocalizeForCulture(null, control, culture.Name);

            ResourceManager rm = GetStaticProperty(GetStringsType(stringsType), "ResourceManager") as ResourceManager;
            if (rm == null)
                return;

            // The keys of the dialog are gathered from the culture's resources and those of its
            // parents down to the neutral ones; each text is then read with the usual fallback.
            string prefix = controlType.Name + ".";
            var keys = new List<string>();
            for (CultureInfo ci = culture; ; ci = ci.Parent)
            {
                ResourceSet set = rm.GetResourceSet(ci, true, false);
                if (set != null)
                {
                    foreach (System.Collections.DictionaryEntry entry in set)
                    {
                        string key = entry.Key as string;
                        if (key != null && key.StartsWith(prefix, StringComparison.Ordinal) && !keys.Contains(key))
                            keys.Add(key);
                    }
                }
                if (ci.Equals(CultureInfo.InvariantCulture))
                    break;
            }

            foreach (string key in keys)
            {
                var item = ControlLocalizer.FindItem(control, key.Substring(prefix.Length));
                string text = rm.GetString(key, culture);
                if (item != null && text != null)
                    item.Text = text;
            }
        }
    }
}
