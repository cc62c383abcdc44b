/*
 * Holds the grid's footer settings: whether footers are fixed, a collection of footer
 * descriptions, and the list of rows built as footers. Changing the fixed flag or the collection
 * calls back into the grid so it rebuilds its footers. When footers are fixed and rows exist,
 * their display heights add up to a band at the bottom of the client area. The collection also
 * turns off transposition whenever it holds items, and it links each description to the grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Defines the footer rows.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Footers
	{
        C1FlexGridBase _gBase;
        bool _boolFixed = false;
        readonly List<Row> _footerRows = new List<Row>();
        FooterCollection _descriptions;
        internal Footers(C1FlexGridBase gridView)
		{
			_gBase = gridView;
            _descriptions = new FooterCollection(gridView);            
        }

        /// <summary>
        /// Gets or sets a boolean value indicating whether the footers are fixed at the bottom of the grid.
        /// </summary>
        [C1Description("FootersFixed", "Defines whether the footers will be fixed at the bottom of grid or will be last rows.")]
        [DefaultValue(false)]
        public bool Fixed
        {
            get 
            {
                return _boolFixed;
            }
            set
            {
                // Only a real change triggers a rebuild, and the rebuild is skipped when no grid
                // is attached.
                if (_boolFixed != value)
                {
                    _boolFixed = value;
                    if (_gBase != null)
                        _gBase.UpdateFooters();
                }
            }
        }

        /// <summary>
        /// Gets footer descriptions. Each footer description contains information for one footer.
        /// </summary>
        [C1Description("FootersDescriptions", "Gets the FooterDescription collection. Each FooterDescription contains information for one footer row.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FooterCollection Descriptions
        {
            get
            {
                return _descriptions;
            }
        }

        /// <summary>
        /// By the designer's ShouldSerialize naming rule, descriptions are written out only when
        /// the collection has items.
        /// </summary>
        private bool ShouldSerializeDescriptions()
        {
            return _descriptions.Count > 0;
        }

        internal List<Row> FooterRows
        {
            get
            {
                return _footerRows;
            }
        }

        internal bool HasFixedRows
        {
            get
            {
                return (Fixed && FooterRows.Count > 0);
            }
        }

        internal Rectangle GetDisplayRectangle()
        {
            // The band spans the full client width and sits flush with the bottom. For example, a
            // client bottom of 300 and footers totalling 40 give Y 260 and height 40.
            return new Rectangle(0, _gBase.ClientRectangle.Bottom - TotalHeight, _gBase.ClientRectangle.Width, TotalHeight);
        }

        internal int TotalHeight
        {
            get
            {
                // Non-fixed footers are ordinary last rows, so they reserve no height at the
                // bottom.
                if (!HasFixedRows)
                    return 0;

                int nTotalHeight = 0;
                foreach (Row row in FooterRows)
                {
                    nTotalHeight += row.HeightDisplay;
                }
                return nTotalHeight;
            }
        }

		internal Column ResolveColumn(AggregateDefinition agDef)
		{
			// A valid column index takes priority over the property name. An index of -1 or one
			// past the column count falls back to the name lookup, and null is returned when
			// neither applies.
			if (agDef.Column != -1 && agDef.Column < _gBase.Cols.Count)
			{
				return _gBase.Cols[agDef.Column];
			}
			else if (!string.IsNullOrEmpty(agDef.PropertyName) )
			{
				return _gBase.Cols[agDef.PropertyName];
			}
			return null;
		}
    }

    /// <summary>
    /// Represents a collection of <seealso cref="FooterDescription"/>.
    /// </summary>
    public class FooterCollection : ObservableCollection<FooterDescription>
    {
        C1FlexGridBase _gridView;
        public FooterCollection(C1FlexGridBase view)
        {
            _gridView = view;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            // Footers are not kept together with a transposed layout, so any change that leaves
            // items in the collection clears Transposed.
            if (Count > 0 && _gridView.Transposed)
                _gridView.Transposed = false;

            // The grid is reassigned on every change, so newly added descriptions have it before
            // the rebuild runs.
            foreach (FooterDescription fd in this)
            {
                fd.Grid = _gridView;
            }
            _gridView?.UpdateFooters();
        }   
    }
}
