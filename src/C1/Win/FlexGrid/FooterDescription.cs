/*
 * Holds one footer's caption and its list of aggregate definitions, and keeps every definition
 * pointed at the same grid as the footer. Assigning a new grid pushes it into each definition. Any
 * change to the list re-stamps the grid on all current entries and asks the grid to refresh its
 * footers. Caption changes also trigger a refresh, but only while a grid is attached.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Description of footer.
    /// </summary>
    public class FooterDescription
    {
        C1FlexGridBase _view;
        internal C1FlexGridBase Grid
        {
            get
            {
                return _view;
            }
            set
            {
                // The equality check skips re-walking the definitions when the same grid is
                // assigned again.
                if (_view != value)
                {
                    _view = value;
                    // Grid already returns the new value here, so each definition gets the grid
                    // just stored.
                    foreach (var ad in _aggregateDefinitions)
                        ad.View = Grid;
                }
            }
        }

        ObservableCollection<AggregateDefinition> _aggregateDefinitions;

        string _caption = "";
        int _index = -1;
        /// <summary>
        /// Initializes new instance of <see cref="FooterDescription"/> class.
        /// </summary>
        public FooterDescription()
        {
            _aggregateDefinitions = new ObservableCollection<AggregateDefinition>();
            _aggregateDefinitions.CollectionChanged += new NotifyCollectionChangedEventHandler(OnAggregateDefinitionsCollectionChanged);
        }

        private void OnAggregateDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The event arguments are ignored, so adds, removes, replacements and clears are all
            // handled alike by re-stamping the whole list.
            foreach (var ad in _aggregateDefinitions)
                ad.View = Grid;
            // With no grid attached, the change is only stored and no footer refresh happens.
            if(Grid != null)
                Grid.UpdateFooters();
        }

        /// <summary>
        /// Gets or sets a caption for the footer.
        /// </summary>
        [C1Description("FootersDescriptionCaption", "Get or sets a caption for the footer.")]
        [DefaultValue("")]
        public string Caption
        {
            get
            {
                return _caption ?? "";
            }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    if (Grid != null)
                        Grid.UpdateFooters();
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="AggregateDefinition"/> collection.
        /// </summary>
        [C1Description("FootersDescriptionAggregates", "Gets the AggregateDefinition collection.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<AggregateDefinition> Aggregates
        {
            get
            {
                return _aggregateDefinitions;
            }
        }

        /// <summary>
        /// Following the designer's ShouldSerialize convention, the collection is written out only
        /// when it holds at least one definition.
        /// </summary>
        private bool ShouldSerializeAggregates()
        {
            return _aggregateDefinitions.Count > 0;
        }

        /// <summary>
        /// Index starts at -1 until a value is assigned.
        /// </summary>
        internal int Index 
        {
            get
            {
                return _index;
            }
            set 
            {
                // The value is stored without range checks, and -1 stays the marker for an
                // unassigned index.
                _index = value;
            }
        }
    }
}
