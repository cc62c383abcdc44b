using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;

namespace C1.Win.FlexGrid.Util.Styles
{
    /// <summary>
    /// The Style class encapsulate a set of style attributes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Style
    {
        /// <summary>
        /// Every state accessor below goes through _undo when it is set, so a style built with the
        /// (undo, parent) constructor shares context, name and attributes with that style and keeps
        /// only its own parent.
        /// </summary>
        private StyleContext _context;
        private string _name;
        private Style _parent;
        private Hashtable _attributes;
        private bool _dirty;

        private Style _undo;

        #region Props as Methods

        private StyleContext Context_
        {
            get
            {
                // Follows the _undo chain to the first style that owns a context; setting writes
                // to that same owner.
                return _undo == null ? _context : _undo.Context_;
            }
            set
            {
                if (_undo == null)
                    _context = value;
                else _undo.Context_ = value;
            }
        }

        private string Name
        {
            get
            {
                return (_undo != null) ? _undo.Name : _name;
            }
            set
            {
                // Writes the owner's field directly instead of recursing through its Name
                // property, so only one level of _undo is followed here.
                if (_undo != null) _undo._name = value;
                else _name = value;
            }
        }

        private Hashtable Attributes_
        {
            get
            {
                // The table is shared, not copied, when _undo is set; changes made through either
                // style show in both.
                return _undo == null ? _attributes : _undo.Attributes_;
            }
        }

        #endregion

        /// <summary>
        /// Validates and checks for duplicates before the name is stored. With no context assigned
        /// yet, Duplicate skips its check, so uniqueness is enforced later by SetContext.
        /// </summary>
        internal Style(string name)
        { 
            Validate(name);
            Duplicate(Context_, name);
            Name = name;
        }

        /// <summary>
        /// Anonymous style with no name. When attributes are given, that table replaces the fresh
        /// one from Initialize and is shared with the caller, not copied.
        /// </summary>
        private Style(StyleContext context, Style parent, Hashtable attributes = null)
        {
            Validate(context);
            Validate(context, parent);
            Initialize(context, parent);
            if (attributes != null)
                _attributes = attributes;
        }

        /// <summary>
        /// The checks run in order: context, name, uniqueness within the context, then that the
        /// parent belongs to the same context. Nothing is assigned until all of them pass.
        /// </summary>
        internal Style(StyleContext context, string name, Style parent)
        {
            Validate(context);
            Validate(name);
            Duplicate(context, name);
            Validate(context, parent);
            Initialize(context, parent);
            Name = name;
        }

        private void Initialize(StyleContext context, Style parent)
        {
            Context_ = context;
            _parent = parent;
            _attributes = new Hashtable();		
        }

        private void Validate(StyleContext context)
        {
            if (context == null)
                throw new ArgumentException("Invalid style context (null).");		
        }

        private void Validate(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Invalid style name (null or empty).");
        }

        /// <summary>
        /// A null context counts as no clash, which lets a style be named before it is attached to
        /// a context.
        /// </summary>
        private void Duplicate(StyleContext context, string name)
        {
            if ((context != null) && context.ContainsStyle(name))
                throw new ArgumentException("Style is already defined.", name);		
        }

        private void Validate(StyleContext context, Style parent)
        {
            // The comparison is by reference, so a parent from another context is rejected even
            // when it is equivalent.
            if ((parent != null) && ((object)parent.GetContext() != (object)context))
                throw new ArgumentException("Invalid parent style (null or different context).");
        }
        
		#region Object Model

		public override int GetHashCode()
		{
		    // A style that delegates to _undo hashes as that style, matching the state it shares
		    // with it.
		    if (_undo == null)
				return base.GetHashCode();
			return _undo.GetHashCode();
		}

		/// <summary>
		/// Return a new style that is a copy of the current style.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Style DeepClone(bool notify = true)
		{
			// note that we do not copy the style name
			// that way, it can be used for creating anonymous styles...
		    var style = new Style(Context_, _parent, null);
		    // copy all the attributes
			style.CopyAttributesFrom(this, notify, true);

			return style;
		}

		/// <summary>
		/// Get this style's attribute hash table.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public Hashtable GetAttributeHashTable()
		{
			return Attributes_;
		}

		/// <summary>
		/// Get this style's context.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public StyleContext GetContext()
		{
			return Context_;
		}

        /// <summary>
        /// Moving to a new context re-runs Initialize, which discards all local attributes. Only
        /// the name and parent are kept.
        /// </summary>
        internal void SetContext(StyleContext context)
		{
			Validate(context);
			Duplicate(context, Name);
			Validate(context, _parent);
			Context_ = context;				
			Initialize(Context_, _parent);
		}

		/// <summary>
		/// Get this style's name.
		/// </summary>
		/// <returns>This style's name.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetName()
		{
		    return Name;
		}

		/// <summary>
		/// Get this style's parent style.
		/// </summary>
		/// <returns>This style's parent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Style GetParent()
		{
		    return _parent;
		}

        internal bool Rename(string name)
		{
		    // The context decides whether the rename succeeds, for example when the name is
		    // already taken. The local name changes only on success.
		    bool res = Context_.RenameStyle(this, name);
			if (res)
                Name = name;
			return res;
		}

		#endregion

		#region Undo limpia

        /// <summary>
        /// Creates a proxy that reads and writes the state of the undo style but keeps its own
        /// parent. No validation is done here.
        /// </summary>
        internal Style(Style undo, Style parent)
        {
            _undo = undo;
            _parent = parent;
        }

		/// <summary>
		/// Change this style's parent.
		/// </summary>
		/// <param name="parent">The new parent style.</param>
		/// <param name="notify">Notify context of changes.</param>
		/// <returns>Returns this style.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Style SetParent(Style parent, bool notify)
		{
			// A parent that would form a cycle is silently ignored, yet notify still fires and the
			// method still returns this. The call does not tell whether the parent changed.
			if (CanSetParent(parent))
                _parent = parent;
			if (notify)
				Context_.NotifyStyleChanged(this);
			return this;
		}

		#endregion

		#region Helper Internal

        internal Style AssignParent(Style parent)
		{
			return SetParent(parent, true);
		}

		// make a duplicate of this style
        internal Style Copy()
		{
			// Shares the attribute table with this style rather than cloning it. Use DeepClone for
			// an independent copy.
			return new Style(Context_, _parent, Attributes_);
		}

		// see if a given parent is valid 
		// (no cycles: parent hierarchy cannnot include this style)
        internal bool CanSetParent(Style parent)
		{
			if (parent == null) return true;
			// Walks up the proposed parent chain. If this style appears anywhere in it, the parent
			// would create a loop.
			for (Style p = parent; p != null; p = p.GetParent())
			{
                if (p == this)
					return false;
			}
			return true;
		}

		#endregion

		#region Helper Public

        
        /// <summary>
        /// Set property <paramref name="name"/> for class <see cref="Style"/> to the <paramref name="attVal"/> value.
        /// </summary>
        /// <param name="name">The property name</param>
        /// <param name="attVal">The new value for the property.</param>
        /// <param name="notify">Notify context of changes.</param>
		public void SetAttribute(string name, object attVal, bool notify = true)
		{
		    // On the context's init style, a new key is always added and always notifies, even
		    // when notify is false. This path skips the equality check below.
		    if ((Context_.GetBaseStyle() == this) && !Attributes_.Contains(name))
			{
				Attributes_.Add(name, attVal);
				Context_.NotifyStyleChanged(this);
				return;
			}
			// Setting a value equal to the current local value does nothing and raises no change
			// notification. A missing key reads as null, so setting null on an absent key is also
			// a no-op.
			if (object.Equals(attVal, Attributes_[name]))
				return;

			Attributes_[name] = attVal;
            if (notify) Context_.NotifyStyleChanged(this);
        }

		/// <summary>
		/// Get property <paramref name="name"/> for class <see cref="Style"/> attribute.
		/// </summary>
		/// <param name="name">Name </param>
		/// <returns>Return the attribute value.</returns>
		public object GetAttribute(string name)
		{
			// Lookup order is local value, then the parent chain, then the context's ActualStyle.
			// A null local value counts as unset.
			object val = Attributes_[name];
			if (val != null) return val;
			if (_parent != null)
			{
				return _parent.GetAttribute(name);
			}
			// special case for Font: use the context font if the actual style has none
            if (name == "Font" && !Context_.GetBaseStyle().HasAttribute("Font"))
                return Context_.Font;
  			return Context_.GetBaseStyle().Attributes_[name];
        }

		/// <summary>
		/// Test whether this style has a local value set for a given attribute.
		/// </summary>
		/// <param name="name">The style attribute.</param>
		/// <returns>Returns true if the style has a locally-set value for the attribute, false otherwise.</returns>
		public bool HasAttribute(string name)
		{
			return Attributes_.Contains(name);
		}

		/// <summary>
		/// Check whether this style or any parent has a value set for a given attribute.
		/// </summary>
		/// <param name="name">The style attribute.</param>
		/// <param name="withParents">Check parents also.</param>
		/// <returns>Returns true if the style or any parent has a value set for the attribute, false otherwise.</returns>
        internal bool HasAttributeInherited(string name, bool withParents)
		{
			if (Attributes_.Contains(name))
				return true;
			// With withParents false, only the local table is checked.
			return withParents && _parent != null && _parent.HasAttributeInherited(name, true);
		}

		/// <summary>
		/// Remove a local attribute value.
		/// </summary>
		/// <param name="name">The style attribute.</param>
        internal void RemoveAttribute(string name)
		{
			// Always notifies the context, even when the name was not present.
			Attributes_.Remove(name);
			Context_.NotifyStyleChanged(this);
		}

		/// <summary>
		/// Clear this style's local attribute values.
		/// </summary>
		/// <param name="notify">Notify context of changes.</param>
		public void Clear(bool notify = true)
		{
			Attributes_.Clear();
			if (notify)
				Context_.NotifyStyleChanged(this);
		}

		/// <summary>
		/// Test whether this style has any local attributes set.
		/// </summary>
		/// <returns>Returns true if this style doesn't have any local attributes set, false otherwise.</returns>
		internal bool IsEmpty()
		{
			return Attributes_.Count == 0;
		}

		/// <summary>
		/// Gets the set of attributes (keys) that have values set in this style.
		/// </summary>
		/// <returns>Returns a ICollection of attributes (keys).</returns>
        internal ICollection GetAttributeNames()
		{
			return Attributes_.Keys;
		}

		/// <summary>
		/// Overwrites matching keys and adds new ones, but never removes keys that only this style
		/// has. With deepClone set, only Margins values are cloned; every other value is shared by
		/// reference.
		/// </summary>
		internal void CopyAttributesFrom(Style style, bool notify = true, bool deepClone = false)
		{
			foreach (object key in style.Attributes_.Keys)
			{
				object attVal = style.Attributes_[key];
				if (deepClone)
				{
					Margins attMargins = attVal as Margins;
					if (attMargins != null)
						attVal = attMargins.Clone();
				}
				Attributes_[key] = attVal;
			}

			if (notify)
				Context_.NotifyStyleChanged(this);			
		}
        
        internal void DrawContent(Graphics g, Rectangle bounds, string text, IList<CharacterRange> highlightRanges, Image image, BorderDefaults imageAlign, Sparkline sparkline, bool always = false, DrawColorMode colorMode = DrawColorMode.Color, Image errorImage = null)
        {
            Context_.DrawCell(this, g, bounds, text, highlightRanges, image, imageAlign, sparkline, always, colorMode, errorImage);
        }

        internal void DrawWithStyle(Graphics g, Rectangle bounds, string text, Image image, BorderDefaults imageAlign, DrawColorMode colorMode = DrawColorMode.Color, Image errorImage = null)
        {
            DrawContent(g, bounds, text, null, image, imageAlign, null, false, colorMode, errorImage);
        }

        internal void DrawImage(Graphics g, Rectangle bounds, string text, Image image, DrawColorMode colorMode = DrawColorMode.Color, Image errorImage = null)
        {
            DrawContent(g, bounds, text, null, image, BorderDefaults.Content, null, false, colorMode, errorImage);
        }

        internal void DrawString(Graphics g, Rectangle bounds, string text, DrawColorMode colorMode = DrawColorMode.Color, Image errorImage = null)
        {
            DrawContent(g, bounds, text, null, null, BorderDefaults.Content, null, false, colorMode, errorImage);
        }

        internal void DrawImageOnly(Graphics g, Rectangle bounds, Image image, DrawColorMode colorMode = DrawColorMode.Color, Image errorImage = null)
        {
            DrawContent(g, bounds, null, null, image, BorderDefaults.Content, null, false, colorMode, errorImage);
        }

        internal void PaintCell(Graphics g, Rectangle bounds, string text, Image image)
        {
            // Calls a different Draw overload than DrawContent, without image alignment or
            // sparkline arguments.
            Context_.DrawContent(this, g, bounds, text, null, image, DrawColorMode.Color, null);
        }

        internal int MeasureCell(Graphics g, bool maxLine, string text, Image image)
        {
            return Context_.MeasureWidth(this, g, maxLine, text, image);
        }

        internal int MeasureTextAndImage(Graphics g, string text, Image image)
        {
            return Context_.MeasureWidth(this, g, false, text, image);
        }
        internal int MeasureText(Graphics g, string text)
        {
            return Context_.MeasureWidth(this, g, false, text, null);
        }
        internal int MeasureImage(Graphics g, Image image)
        {
            return Context_.MeasureWidth(this, g, false, null, image);
        }
		
		/// <summary>
		/// Measures a height for the given width. The lines argument receives the wrapped line
		/// count.
		/// </summary>
		internal int MeasureHeightWithLimit(Graphics g, int width, string text, Image image, bool useCache, out int lines)
		{
		    return Context_.MeasureHeightWithLimit(this, g, width, text, image, useCache, out lines);
		}

        internal int MeasureRowCell(Graphics g, int width, string text, Image image)
        {
            return Context_.MeasureHeight(this, g, width, text, image);
        }
        internal int MeasureRowText(Graphics g, int width, string text)
        {
            return Context_.MeasureHeight(this, g, width, text, null);
        }
        internal int MeasureRowImage(Graphics g, int width, Image image)
        {
            return Context_.MeasureHeight(this, g, width, null, image);
        }

        internal Rectangle GetBounds(Rectangle bounds)
        {
            return Context_.GetInnerBounds(this, bounds);
        }

        internal Rectangle GetContentBounds(Rectangle bounds, Image image, Image errorImage = null)
		{
            return Context_.GetImageBounds(this, bounds, image, errorImage);
		}

        internal Rectangle GetTextBounds(Rectangle bounds, Image image, Image errorImage = null)
        {
            return ImagePainter.GetRemainingBounds(this, bounds, image, Context_.RightToLeft, errorImage);
        }

        internal StringFormat GetStringFormat()
        {
            // Adjusts the context's shared SingleLineFormat for this style and returns that shared
            // instance, not a copy.
            Context_.ApplyStringFormat(this, string.Empty, false);
            return Context_.format;
        }
		#endregion

        internal static bool FontsEqual(Font a, Font b)
        {
            // Compares by Font equality, not by reference.
            return object.Equals(a, b);
        }
        internal bool IsDirty
        {
            get
            {
                return _dirty;
            }
            set
            {
                _dirty = value;
            }
        }
    }
}
