// Stand-in for the maker's localization library (C1.Win.Localization): description and category
// attributes whose texts can come from the resources of a strings class (a class with a static
// ResourceManager property, such as DesignStrings), in the English given otherwise.
using System;
using System.ComponentModel;

namespace C1.Win.Localization
{
    /// <summary>
    /// Gives a member the description shown for it in a property grid. When a strings class is
    /// given and its resources hold the key, the localized text is shown instead.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class C1DescriptionAttribute : DescriptionAttribute
    {
        private readonly Type _stringsType;
        private readonly string _key;

        /// <summary>
        /// Initializes a new instance with a resource key and the English description.
        /// </summary>
        public C1DescriptionAttribute(string key, string description)
            : this(null, key, description)
        {
        }

        /// <summary>
        /// Initializes a new instance that looks the key up in the resources of stringsType.
        /// </summary>
        public C1DescriptionAttribute(Type stringsType, string key, string description)
            : base(description)
        {
            _stringsType = stringsType;
            _key = key;
        }

        /// <summary>
        /// Gets the description: the localized text when the strings class supplies one, else the
        /// English text given.
        /// </summary>
        public override string Description
        {
            get
            {
                if (_stringsType == null)
                    return DescriptionValue;
                return StringsManager.GetString(_stringsType, _key, DescriptionValue, null);
            }
        }
    }

    /// <summary>
    /// Puts a member in a category of a property grid. When a strings class is given and its
    /// resources hold the category name, the localized name is shown instead.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class C1CategoryAttribute : CategoryAttribute
    {
        private readonly Type _stringsType;

        /// <summary>
        /// Initializes a new instance with the English category name.
        /// </summary>
        public C1CategoryAttribute(string category)
            : this(null, category)
        {
        }

        /// <summary>
        /// Initializes a new instance that looks the category name up in the resources of
        /// stringsType.
        /// </summary>
        public C1CategoryAttribute(Type stringsType, string category)
            : base(category)
        {
            _stringsType = stringsType;
        }

        /// <summary>
        /// Returns the localized name of the category, or null to keep the name given.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            if (_stringsType != null)
            {
                string s = StringsManager.GetString(_stringsType, value, null, null);
                if (s != null)
                    return s;
            }
            // The framework knows the standard categories (Appearance, Behavior, ...).
            return base.GetLocalizedString(value);
        }
    }
}
